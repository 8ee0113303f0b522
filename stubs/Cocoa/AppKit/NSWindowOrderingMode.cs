// Stand-in for the macOS framework type AppKit.NSWindowOrderingMode, headless.
namespace AppKit
{
    public enum NSWindowOrderingMode : long
    {
        Above = 1,
    }
}
