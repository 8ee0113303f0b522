using System;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// The save dialog: the chosen path is saved to by the given action. A read-only one offers
    /// no file types.
    /// </summary>
    public class SaveDialogViewModel : FileActionDialogViewModel
    {
        public SaveDialogViewModel(Func<string, bool> save, bool isReadOnly = false)
            : base(save)
        {
            IsReadOnly = isReadOnly;
        }

        public bool IsReadOnly { get; }
    }
}
