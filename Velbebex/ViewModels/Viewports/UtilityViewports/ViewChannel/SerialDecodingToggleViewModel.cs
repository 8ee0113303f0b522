using System.Collections.Generic;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel
{
    /// <summary>
    /// The serial decoders a viewport can show or hide.
    /// </summary>
    public class SerialDecodingToggleViewModel : DataSourceToggleViewModelBase
    {
        public SerialDecodingToggleViewModel(IEnumerable<string> names) : base(names)
        {
        }
    }
}
