/*
 * Switches frequency counting on and off for a channel by setting the flag on its ranges view
 * model, which it creates and disposes. The enabled and disabled states are read from that view
 * model, so Set raises them itself; a reset turns counting off, and the option is available only
 * while the channel is enabled.
 */
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// Turns frequency counting on a channel on or off; its input range and thresholds are set
    /// in <see cref="RangesViewModel"/>, which shows while counting is on.
    /// </summary>
    public class ChannelFrequencyCountingViewModel : ChannelOptionViewModelBase
    {
        public ChannelFrequencyCountingViewModel(ChannelGroupViewModel channel)
            : base(channel)
        {
            RangesViewModel = new ChannelFrequencyCountingRangesViewModel(channel);
            Enable = new ActionCommand(() => Set(true));
            Disable = new ActionCommand(() => Set(false));
            Forward(nameof(ChannelGroupViewModel.IsEnabled), nameof(IsAvailable));
            OnReset(() => Set(false));
        }

        public ChannelFrequencyCountingRangesViewModel RangesViewModel { get; }

        public ICommand Enable { get; }

        public ICommand Disable { get; }

        public bool IsEnabled => RangesViewModel.IsEnabled;

        public bool IsDisabled => !RangesViewModel.IsEnabled;

        public bool IsAvailable => Channel.IsEnabled;

        public bool IsSupported => true;

        public string TooltipId => "Toolbars.ChannelFrequencyCountingLabel";

        private void Set(bool enabled)
        {
            RangesViewModel.IsEnabled = enabled;
            RaisePropertyChanged(nameof(IsEnabled));
            RaisePropertyChanged(nameof(IsDisabled));
        }

        protected override void Dispose(bool disposing)
        {
            // The ranges view model is owned here, so it is disposed along with this one.
            if (disposing)
                RangesViewModel.Dispose();
            base.Dispose(disposing);
        }
    }
}
