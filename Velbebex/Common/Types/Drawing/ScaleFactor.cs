namespace Velbebex.Common.Types.Drawing
{
    /// <summary>
    /// How much an image is scaled when drawn; the default draws it at its own size.
    /// </summary>
    public struct ScaleFactor
    {
        public ScaleFactor(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }
        public float Y { get; }
    }
}
