// Stand-in for the macOS framework type AppKit.NSTableViewColumnAutoresizingStyle, headless.
namespace AppKit
{
    public enum NSTableViewColumnAutoresizingStyle : ulong
    {
        None,
        Uniform,
    }
}
