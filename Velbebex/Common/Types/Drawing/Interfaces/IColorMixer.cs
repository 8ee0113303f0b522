/*
 * A colour mixer handed to render targets; it declares no members.
 */
namespace Velbebex.Common.Types.Drawing.Interfaces
{
    public interface IColorMixer
    {
    }
}
