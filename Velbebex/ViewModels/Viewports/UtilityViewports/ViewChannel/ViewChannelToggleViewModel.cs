using System.Collections.Generic;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel
{
    /// <summary>
    /// The input channels a viewport can show or hide.
    /// </summary>
    public class ViewChannelToggleViewModel : DataSourceToggleViewModelBase
    {
        public ViewChannelToggleViewModel(IEnumerable<string> names) : base(names)
        {
        }
    }
}
