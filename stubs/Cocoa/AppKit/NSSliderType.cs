// Stand-in for the macOS framework type AppKit.NSSliderType, headless.
namespace AppKit
{
    public enum NSSliderType : ulong
    {
        Linear,
    }
}
