namespace Velbebex.Services.Clipboard
{
    /// <summary>
    /// Puts what the copy tools copy on the system's clipboard, in place of what it held.
    /// </summary>
    public interface IClipboardService
    {
        /// <summary>
        /// The main window's graph, as an image.
        /// </summary>
        void CopyGraphImage();

        void CopyText(string text);
    }
}
