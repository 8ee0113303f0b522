// Stand-in for the engine's file dialog options. It lives beside the dialog interfaces it sets
// (Velbebex.Interfaces.UI) rather than in stubs/GarraRio, which cannot see them. The engine's own
// file types are not known here: every filter offers all files.
using Velbebex.Common.Types.File;
using Velbebex.Interfaces.UI;

namespace Velbebex.GarraRio.Gui
{
    public static class FileDialogs
    {
        private const string AllFiles = "All Files (*.*)|*.*";

        /// <summary>
        /// Options every file dialog gets just before it is shown: names and paths are checked,
        /// and a given folder is where it starts.
        /// </summary>
        public static void SetCommonOptions(IFileDialog dialog, string initialDirectory)
        {
            dialog.CheckPathExists = true;
            dialog.ValidateNames = true;
            if (!string.IsNullOrEmpty(initialDirectory))
                dialog.InitialDirectory = initialDirectory;
        }

        /// <summary>
        /// An open dialog picks one existing file.
        /// </summary>
        public static void SetOpenOptions(IFileDialog dialog, string initialDirectory)
        {
            dialog.CheckFileExists = true;
            if (dialog is IOpenFileDialog open)
                open.Multiselect = false;
            dialog.Filter = AllFiles;
            SetCommonOptions(dialog, initialDirectory);
        }

        /// <summary>
        /// A save dialog adds the extension, and asks before overwriting; with no filters it
        /// offers no file types.
        /// </summary>
        public static void SetSaveOptions(IFileDialog dialog, SaveFilters filters, string initialDirectory)
        {
            dialog.AddExtension = true;
            dialog.CheckFileExists = false;
            if (dialog is ISaveFileDialog save)
                save.OverwritePrompt = true;
            if (filters != SaveFilters.None)
                dialog.Filter = AllFiles;
            SetCommonOptions(dialog, initialDirectory);
        }

        /// <summary>
        /// The serial decoding template dialog opens one existing file.
        /// </summary>
        public static void SetOpenSerialDecodingTemplateOptions(IFileDialog dialog)
        {
            SetOpenOptions(dialog, null);
        }
    }
}
