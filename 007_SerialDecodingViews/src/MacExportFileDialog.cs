using Velbebex.Interfaces.UI;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Dialogs.File;

namespace SerialDecodingViews
{
    /// <summary>
    /// Mac implementation of SaveFileDialog
    /// </summary>
    public class MacExportFileDialog : MacSaveFileDialog2, ISaveFileDialog
    {
        #region Private data
        private bool _createPrompt;
        private bool _overwritePrompt;
        #endregion

        #region Constructor
        /// <summary>
        /// DefaultConstructor
        /// </summary>
        /// <param name="vm"></param>
        public MacExportFileDialog(ExportFileDialogViewModel vm) : base(vm)
        {
            // Filter and save options are applied first. InitialDirectory is then set again
            // afterwards, so the view model's folder is the final value.
            FileDialogs.SetSaveOptions(this, vm.Filter, vm.InitialDirectory);
            InitialDirectory = vm.InitialDirectory;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets/Sets whether to show a prompt when overwriting a file 
        /// </summary>
        public bool OverwritePrompt
        {
            // These two flags are only stored here; the panel itself never reads them.
            get => _overwritePrompt;
            set => _overwritePrompt = value;
        }

        /// <summary>
        /// Gets/Sets whether to show a prompt to create a folder when using an non existant folder path
        /// </summary>
        public bool CreatePrompt
        {
            get => _createPrompt;
            set => _createPrompt = value;
        }
        #endregion
    }
}
