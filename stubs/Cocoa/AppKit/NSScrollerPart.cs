// Stand-in for the macOS framework type AppKit.NSScrollerPart, headless.
namespace AppKit
{
    public enum NSScrollerPart : ulong
    {
        None,
    }
}
