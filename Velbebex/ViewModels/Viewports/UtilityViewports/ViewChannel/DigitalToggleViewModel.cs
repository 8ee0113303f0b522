using System.Collections.Generic;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel
{
    /// <summary>
    /// The digital channels a viewport can show or hide.
    /// </summary>
    public class DigitalToggleViewModel : DataSourceToggleViewModelBase
    {
        public DigitalToggleViewModel(IEnumerable<string> names) : base(names)
        {
        }
    }
}
