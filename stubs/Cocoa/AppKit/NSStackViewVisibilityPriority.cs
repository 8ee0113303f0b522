// Stand-in for the macOS framework type AppKit.NSStackViewVisibilityPriority, headless.
namespace AppKit
{
    public enum NSStackViewVisibilityPriority
    {
        NotVisible = 0,
        MustHold = 1000,
    }
}
