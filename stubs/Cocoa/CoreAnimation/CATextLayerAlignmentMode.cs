// Stand-in for the macOS framework type CoreAnimation.CATextLayerAlignmentMode, headless.
namespace CoreAnimation
{
    public enum CATextLayerAlignmentMode
    {
        Right = 2,
    }
}
