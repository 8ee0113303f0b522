namespace Velbebex.Interfaces.UI
{
    /// <summary>
    /// A file dialog that picks where to save.
    /// </summary>
    public interface ISaveFileDialog : IFileDialog
    {
        bool CreatePrompt { get; set; }

        bool OverwritePrompt { get; set; }
    }
}
