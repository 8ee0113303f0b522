// Stand-in for the macOS framework type AppKit.NSImageScale, headless.
namespace AppKit
{
    public enum NSImageScale : ulong
    {
        ProportionallyDown,
        AxesIndependently,
        None,
        ProportionallyUpOrDown,
    }
}
