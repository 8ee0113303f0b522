/*
 * Keeps one connect-detect indicator per channel group. All indicators are recomputed whenever the
 * capture changes or a channel's IsEnabled changes. Indicators are matched to channels by
 * position, so ChannelStatuses must keep the order and count of the channel array it was built
 * from.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using Velbebex.Common.Types.ConnectDetect;
using Velbebex.GarraRio.Capture;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.ChannelOptions;
using Velbebex.ViewModels.Viewports.UtilityViewports;

namespace Velbebex.ViewModels.ConnectDetect
{
    /// <summary>
    /// The connect-detect viewport: an indicator for each input channel of the device, with what
    /// the engine detects on the channel's last captured signal. A channel that is off, or not
    /// captured yet, is unknown.
    /// </summary>
    public class ConnectDetectViewModel : UtilityViewportViewModelBase
    {
        private readonly StandInCapture capture;
        private readonly ChannelGroupViewModel[] channels;

        public ConnectDetectViewModel(StandInCapture capture, IEnumerable<ChannelGroupViewModel> channels)
        {
            this.capture = capture;
            this.channels = channels.ToArray();
            // Each indicator's letter is the first character of its channel's name.
            ChannelStatuses = new ObservableCollection<ConnectDetectChannelIndicatorViewModel>(
                this.channels.Select(c => new ConnectDetectChannelIndicatorViewModel(c.Channel.Name[0])));
            foreach (var channel in this.channels)
                ShouldDispose(channel.AttachMethodUp(() => channel.IsEnabled, _ => Detect()));
            capture.Changed += Detect;
            // The handler is unhooked on disposal, so the capture stops calling Detect after this
            // view model is disposed.
            ShouldDispose(Disposable.Create(() => capture.Changed -= Detect));
            // Fills the indicators at once from whatever buffers the capture already holds.
            Detect();
        }

        public ObservableCollection<ConnectDetectChannelIndicatorViewModel> ChannelStatuses { get; }

        private void Detect()
        {
            var last = capture.Buffers.LastOrDefault();
            for (var i = 0; i < channels.Length; i++)
            {
                // A null result gives Unknown. This happens for a disabled channel or when the
                // capture holds no buffer. Otherwise true gives Passed and false gives Failed.
                var connected = channels[i].IsEnabled ? last?.IsConnected(channels[i].Channel.Index) : null;
                ChannelStatuses[i].Status = connected == null ? ChannelConnectDetectStatus.Unknown
                    : connected.Value ? ChannelConnectDetectStatus.Passed : ChannelConnectDetectStatus.Failed;
            }
        }
    }
}
