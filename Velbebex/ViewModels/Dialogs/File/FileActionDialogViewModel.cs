using System;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// A file dialog whose work on the chosen path is given by whoever opens it.
    /// </summary>
    public abstract class FileActionDialogViewModel : FileDialogViewModelBase
    {
        private readonly Func<string, bool> action;

        protected FileActionDialogViewModel(Func<string, bool> action)
        {
            this.action = action;
        }

        protected override bool Run()
        {
            return action != null && action(FilePath);
        }
    }
}
