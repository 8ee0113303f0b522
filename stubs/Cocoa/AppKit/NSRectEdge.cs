// Stand-in for the macOS framework type AppKit.NSRectEdge, headless.
namespace AppKit
{
    public enum NSRectEdge : ulong
    {
        MinYEdge = 1,
        MaxXEdge,
    }
}
