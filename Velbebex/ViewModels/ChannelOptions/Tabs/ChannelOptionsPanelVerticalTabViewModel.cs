/*
 * Collects the nine option view models behind a channel's vertical tab. Each is built from the
 * same channel group in the constructor, exposed through a get-only property for binding, and
 * disposed by this tab. A view model added here therefore needs a line in all three places.
 */
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Tabs
{
    /// <summary>
    /// The vertical tab of a channel's panel: enabling, range, coupling, bandwidth, inversion,
    /// analog offset, probe mode, zero offset and frequency counting.
    /// </summary>
    public class ChannelOptionsPanelVerticalTabViewModel : ViewModelBase
    {
        public ChannelOptionsPanelVerticalTabViewModel(ChannelGroupViewModel channel)
        {
            // Each child is given only the channel and not another child, so the order of these
            // lines carries no dependency between them.
            EnabledViewModel = new ChannelEnabledOptionViewModel(channel);
            RangeOptionsViewModel = new ChannelRangeOptionViewModel(channel);
            CouplingOptionViewModel = new ChannelCouplingOptionViewModel(channel);
            InvertOptionViewModel = new ChannelInvertOptionViewModel(channel);
            BandwidthFilterOptionViewModel = new ChannelBandwidthFilterOptionViewModel(channel);
            AnalogOffsetOptionViewModel = new ChannelAnalogOffsetOptionViewModel(channel);
            ChannelHtPickupProbeModeViewModel = new ChannelHtPickupProbeModeViewModel(channel);
            ChannelZeroOffsetViewModel = new ChannelZeroOffsetViewModel(channel);
            ChannelFrequencyCountingViewModel = new ChannelFrequencyCountingViewModel(channel);
        }

        public ChannelEnabledOptionViewModel EnabledViewModel { get; }

        public ChannelRangeOptionViewModel RangeOptionsViewModel { get; }

        public ChannelCouplingOptionViewModel CouplingOptionViewModel { get; }

        public ChannelInvertOptionViewModel InvertOptionViewModel { get; }

        public ChannelBandwidthFilterOptionViewModel BandwidthFilterOptionViewModel { get; }

        public ChannelAnalogOffsetOptionViewModel AnalogOffsetOptionViewModel { get; }

        public ChannelHtPickupProbeModeViewModel ChannelHtPickupProbeModeViewModel { get; }

        public ChannelZeroOffsetViewModel ChannelZeroOffsetViewModel { get; }

        public ChannelFrequencyCountingViewModel ChannelFrequencyCountingViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            // When disposing is false the children are left alone and only the base class runs.
            // Otherwise they are released in the order they were built.
            if (disposing)
            {
                EnabledViewModel.Dispose();
                RangeOptionsViewModel.Dispose();
                CouplingOptionViewModel.Dispose();
                InvertOptionViewModel.Dispose();
                BandwidthFilterOptionViewModel.Dispose();
                AnalogOffsetOptionViewModel.Dispose();
                ChannelHtPickupProbeModeViewModel.Dispose();
                ChannelZeroOffsetViewModel.Dispose();
                ChannelFrequencyCountingViewModel.Dispose();
            }
            // Base disposal comes last, so the children are already released when it runs.
            base.Dispose(disposing);
        }
    }
}
