// Stand-in for the macOS framework type AppKit.NSTableViewSelectionHighlightStyle, headless.
namespace AppKit
{
    public enum NSTableViewSelectionHighlightStyle : long
    {
        None = -1,
        Regular = 0,
        SourceList = 1,
    }
}
