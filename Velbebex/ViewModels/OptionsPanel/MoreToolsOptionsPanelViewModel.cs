using System.Collections.Generic;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MoreTools;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The More Tools options panel: an item for every tool.
    /// </summary>
    public class MoreToolsOptionsPanelViewModel : ViewModelBase
    {
        public MoreToolsOptionsPanelViewModel(IReadOnlyList<MoreToolsViewModelBase> items)
        {
            Items = items;
        }

        public IReadOnlyList<MoreToolsViewModelBase> Items { get; }
    }
}
