// Stand-in for the macOS framework type AppKit.NSStackViewDistribution, headless.
namespace AppKit
{
    public enum NSStackViewDistribution : long
    {
        GravityAreas = -1,
        Fill = 0,
        FillEqually,
        EqualSpacing = 3,
    }
}
