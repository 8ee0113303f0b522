using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MoreTools.Toolbar
{
    /// <summary>
    /// The More Tools button of the toolbar tray: it shows the More Tools options panel.
    /// </summary>
    public class MoreToolsToolbarViewModel : ViewModelBase
    {
        public MoreToolsToolbarViewModel(Action showPanel)
        {
            ShowPanel = new ActionCommand(showPanel);
        }

        public ICommand ShowPanel { get; }
    }
}
