using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// A folder dialog's view model: the dialog writes the chosen folder and runs Execute with a
    /// completion source, which is given whether the folder was taken.
    /// </summary>
    public class FolderDialogViewModelBase : ViewModelBase
    {
        private readonly Func<string, bool> take;
        private string folderName;

        public FolderDialogViewModelBase(Func<string, bool> take)
        {
            this.take = take;
            Execute = new ActionCommand<TaskCompletionSource<bool>>(done =>
                done?.TrySetResult(!string.IsNullOrEmpty(FolderName) && take != null && take(FolderName)));
        }

        public string FolderName
        {
            get => folderName;
            set => SetProperty(ref folderName, value);
        }

        public ICommand Execute { get; }
    }
}
