using System;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// The dialog that opens a serial decoding template file.
    /// </summary>
    public class OpenTemplateFileDialogViewModel : FileActionDialogViewModel
    {
        public OpenTemplateFileDialogViewModel(Func<string, bool> open)
            : base(open)
        {
        }
    }
}
