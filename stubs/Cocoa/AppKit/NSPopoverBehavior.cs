// Stand-in for the macOS framework type AppKit.NSPopoverBehavior, headless.
namespace AppKit
{
    public enum NSPopoverBehavior : long
    {
        Transient = 1,
    }
}
