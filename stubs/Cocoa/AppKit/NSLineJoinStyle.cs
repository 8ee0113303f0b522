// Stand-in for the macOS framework type AppKit.NSLineJoinStyle, headless.
namespace AppKit
{
    public enum NSLineJoinStyle : ulong
    {
        Round = 1,
        Bevel,
    }
}
