namespace Velbebex.Common.Types.Drawing.Interfaces
{
    /// <summary>
    /// Makes images from the program's resources.
    /// </summary>
    public interface IImageFactory
    {
        IImage FromResourceId(string resourceId);
    }
}
