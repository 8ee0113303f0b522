// Stand-in for the macOS framework type CoreGraphics.CGImageAlphaInfo, headless.
namespace CoreGraphics
{
    public enum CGImageAlphaInfo : uint
    {
        Last = 3,
    }
}
