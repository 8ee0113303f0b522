// Stand-in for the macOS framework type AppKit.NSLineCapStyle, headless.
namespace AppKit
{
    public enum NSLineCapStyle : ulong
    {
        Square = 2,
    }
}
