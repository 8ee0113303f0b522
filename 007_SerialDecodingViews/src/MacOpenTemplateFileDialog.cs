using Velbebex.Interfaces.UI;
using Velbebex.GarraRio.Gui;
using Velbebex.ViewModels.Dialogs.File;

namespace SerialDecodingViews
{
    /// <summary>
    /// MacOSX specific implementation of OpenTemplateFileDialog
    /// </summary>
    public class MacOpenTemplateFileDialog : MacOpenFileDialog
    {
        #region Default constructor
        /// <summary>
        /// Default class constructor
        /// </summary>
        /// <param name="vm"></param>
        public MacOpenTemplateFileDialog(OpenTemplateFileDialogViewModel vm) : base(vm)
        {
            // The shared template options are applied first. InitialDirectory is then set again
            // afterwards, so the view model's folder is the final value.
            FileDialogs.SetOpenSerialDecodingTemplateOptions(this);
            InitialDirectory = vm.InitialDirectory;
        }
        #endregion
    }
}
