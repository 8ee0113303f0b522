using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs.File.RecentFiles
{
    /// <summary>
    /// One recent file: its name, its icon (a blank placeholder: no file icons came with the
    /// code) and the command that loads it.
    /// </summary>
    public class RecentFileItemViewModel : ViewModelBase
    {
        public RecentFileItemViewModel(string path, System.Action<string> load)
        {
            Path = path;
            LoadCommand = new ActionCommand(() => load(path));
        }

        public string Path { get; }

        public string FileName => System.IO.Path.GetFileName(Path);

        public IImage Icon { get; } = new BlankImage(80, 80);

        public ICommand LoadCommand { get; }
    }
}
