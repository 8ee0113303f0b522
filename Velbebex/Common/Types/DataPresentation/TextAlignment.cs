/*
 * How text sits across its width: at the left, centred, at the right, or justified.
 */
namespace Velbebex.Common.Types.DataPresentation
{
    public enum TextAlignment
    {
        Left,
        Center,
        Right,
        Justified,
    }
}
