using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs.File.RecentFiles
{
    /// <summary>
    /// The recent files, most recent first: loading one opens it through the given action, and
    /// Browse looks for another; either, or Close, ends the dialog (IsClosed).
    /// </summary>
    public class RecentFilesDialogViewModel : ViewModelBase
    {
        private bool isClosed;

        public RecentFilesDialogViewModel(IEnumerable<string> paths, Action<string> open, Action browse)
        {
            RecentFileItems = new ObservableCollection<RecentFileItemViewModel>(paths.Select(p => new RecentFileItemViewModel(p, path =>
            {
                IsClosed = true;
                open(path);
            })));
            BrowseCommand = new ActionCommand(() =>
            {
                IsClosed = true;
                browse();
            });
            CloseCommand = new ActionCommand(() => IsClosed = true);
        }

        public string TitleResourceString => "LoadAndSave.RecentFiles";

        public ObservableCollection<RecentFileItemViewModel> RecentFileItems { get; }

        public bool IsClosed
        {
            get => isClosed;
            private set => SetProperty(ref isClosed, value);
        }

        public ICommand BrowseCommand { get; }

        public ICommand CloseCommand { get; }
    }
}
