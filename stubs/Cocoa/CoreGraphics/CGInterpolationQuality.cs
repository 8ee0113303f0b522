// Stand-in for the macOS framework type CoreGraphics.CGInterpolationQuality, headless.
namespace CoreGraphics
{
    public enum CGInterpolationQuality
    {
        None = 1,
    }
}
