// Stand-in for the macOS framework type AppKit.NSBezierPathElement, headless.
namespace AppKit
{
    public enum NSBezierPathElement : ulong
    {
        MoveTo,
        LineTo,
        CurveTo,
        ClosePath,
    }
}
