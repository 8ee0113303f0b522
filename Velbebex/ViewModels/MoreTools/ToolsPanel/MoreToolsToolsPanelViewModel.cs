using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MoreTools.ToolsPanel
{
    /// <summary>
    /// The tile of the tools panel that shows the More Tools options panel.
    /// </summary>
    public class MoreToolsToolsPanelViewModel : ViewModelBase
    {
        public MoreToolsToolsPanelViewModel(Action showPanel)
        {
            ShowPanel = new ActionCommand(showPanel);
        }

        public ICommand ShowPanel { get; }
    }
}
