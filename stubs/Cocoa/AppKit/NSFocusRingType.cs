// Stand-in for the macOS framework type AppKit.NSFocusRingType, headless.
namespace AppKit
{
    public enum NSFocusRingType : ulong
    {
        None = 1,
    }
}
