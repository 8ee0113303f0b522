using Velbebex.Common.Types.ConnectDetect;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ConnectDetect
{
    /// <summary>
    /// One channel's connect-detect indicator: its letter and what was found on it.
    /// </summary>
    public class ConnectDetectChannelIndicatorViewModel : ViewModelBase
    {
        private ChannelConnectDetectStatus _status;

        public ConnectDetectChannelIndicatorViewModel(char channelLetter)
        {
            ChannelLetter = channelLetter;
        }

        public char ChannelLetter { get; }

        public ChannelConnectDetectStatus Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }
    }
}
