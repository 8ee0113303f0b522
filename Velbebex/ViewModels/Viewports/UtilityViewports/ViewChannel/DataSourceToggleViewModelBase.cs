using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel
{
    /// <summary>
    /// A list of data sources of one kind that a viewport can show or hide.
    /// </summary>
    public abstract class DataSourceToggleViewModelBase : ViewModelBase
    {
        protected DataSourceToggleViewModelBase(IEnumerable<string> names)
        {
            ChannelToggleItems = new ObservableCollection<DataSourceToggleItemViewModel>(names.Select(n => new DataSourceToggleItemViewModel(n, true)));
        }

        public ObservableCollection<DataSourceToggleItemViewModel> ChannelToggleItems { get; }
    }
}
