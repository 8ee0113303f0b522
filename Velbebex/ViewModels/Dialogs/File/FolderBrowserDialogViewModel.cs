using System;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// The folder dialog: the folder chosen is taken by the given action.
    /// </summary>
    public class FolderBrowserDialogViewModel : FolderDialogViewModelBase
    {
        public FolderBrowserDialogViewModel(Func<string, bool> take)
            : base(take)
        {
        }
    }
}
