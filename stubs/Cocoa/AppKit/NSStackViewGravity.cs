// Stand-in for the macOS framework type AppKit.NSStackViewGravity, headless.
namespace AppKit
{
    public enum NSStackViewGravity : long
    {
        Leading = 1,
        Top = 1,
        Center = 2,
        Trailing = 3,
    }
}
