using System;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// The open dialog: the chosen file is opened by the given action.
    /// </summary>
    public class OpenDialogViewModel : FileActionDialogViewModel
    {
        public OpenDialogViewModel(Func<string, bool> open)
            : base(open)
        {
        }
    }
}
