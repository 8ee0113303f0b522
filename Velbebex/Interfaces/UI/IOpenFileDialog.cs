using System.IO;

namespace Velbebex.Interfaces.UI
{
    /// <summary>
    /// A file dialog that picks files to open.
    /// </summary>
    public interface IOpenFileDialog : IFileDialog
    {
        bool Multiselect { get; set; }

        bool ShowReadOnly { get; set; }

        Stream OpenFile();
    }
}
