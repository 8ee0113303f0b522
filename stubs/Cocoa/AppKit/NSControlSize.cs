// Stand-in for the macOS framework type AppKit.NSControlSize, headless.
namespace AppKit
{
    public enum NSControlSize : ulong
    {
        Regular,
        Small,
    }
}
