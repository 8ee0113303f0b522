using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.GarraRio.Channels;
using Velbebex.ViewModels.Viewports.UtilityViewports;

namespace Velbebex.ViewModels.ConnectDetect
{
    /// <summary>
    /// The connect-detect viewport: an indicator for each input channel of the device.
    /// </summary>
    public class ConnectDetectViewModel : UtilityViewportViewModelBase
    {
        public ConnectDetectViewModel()
        {
            ChannelStatuses = new ObservableCollection<ConnectDetectChannelIndicatorViewModel>(
                StandInChannels.Create().Select(c => new ConnectDetectChannelIndicatorViewModel(c.Name[0])));
        }

        public ObservableCollection<ConnectDetectChannelIndicatorViewModel> ChannelStatuses { get; }
    }
}
