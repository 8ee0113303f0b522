// Stand-in for the macOS framework type AppKit.NSUserInterfaceLayoutOrientation, headless.
namespace AppKit
{
    public enum NSUserInterfaceLayoutOrientation : long
    {
        Horizontal,
        Vertical,
    }
}
