/*
 * Declares the options a platform file dialog takes and two ways to show it, with or without an
 * owner. Both report how the dialog closed.
 */
namespace Velbebex.Interfaces.UI
{
    /// <summary>
    /// A platform's file dialog: the options it is given and showing it.
    /// </summary>
    public interface IFileDialog
    {
        bool AddExtension { get; set; }

        bool CheckFileExists { get; set; }

        bool CheckPathExists { get; set; }

        string DefaultExt { get; set; }

        bool DereferenceLinks { get; set; }

        string FileName { get; set; }

        string Filter { get; set; }

        int FilterIndex { get; set; }

        string InitialDirectory { get; set; }

        bool RestoreDirectory { get; set; }

        string Title { get; set; }

        bool ValidateNames { get; set; }

        DialogResults ShowDialog();

        /// <summary>
        /// The owner is an untyped object, so each platform's implementation decides what it
        /// accepts.
        /// </summary>
        DialogResults ShowDialog(object owner);
    }
}
