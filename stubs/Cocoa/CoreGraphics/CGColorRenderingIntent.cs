// Stand-in for the macOS framework type CoreGraphics.CGColorRenderingIntent, headless.
namespace CoreGraphics
{
    public enum CGColorRenderingIntent
    {
        Default,
        AbsoluteColorimetric,
        Perceptual = 3,
    }
}
