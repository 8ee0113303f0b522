using System.Threading.Tasks;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs.File
{
    /// <summary>
    /// A file dialog's view model: the dialog writes the chosen paths and runs Execute with a
    /// completion source, which is given whether the work on the file succeeded.
    /// </summary>
    public abstract class FileDialogViewModelBase : ViewModelBase
    {
        private string filePath;
        private string[] fileNames = new string[0];

        protected FileDialogViewModelBase()
        {
            Execute = new ActionCommand<TaskCompletionSource<bool>>(done =>
            {
                var result = !string.IsNullOrEmpty(FilePath) && Run();
                done?.TrySetResult(result);
            });
        }

        public string FilePath
        {
            get => filePath;
            set => SetProperty(ref filePath, value);
        }

        public string[] FileNames
        {
            get => fileNames;
            set => SetProperty(ref fileNames, value);
        }

        public string InitialDirectory { get; set; }

        public ICommand Execute { get; }

        /// <summary>
        /// The work on the chosen file; true when it succeeded.
        /// </summary>
        protected abstract bool Run();
    }
}
