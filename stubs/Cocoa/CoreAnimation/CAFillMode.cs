// Stand-in for the macOS framework type CoreAnimation.CAFillMode, headless.
namespace CoreAnimation
{
    public enum CAFillMode
    {
        Forwards = 1,
    }
}
