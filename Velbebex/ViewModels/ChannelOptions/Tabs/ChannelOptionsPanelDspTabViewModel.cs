/*
 * Builds the channel's DSP tab from two option view models that share one channel group. Both are
 * created once in the constructor and never replaced.
 */
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Tabs
{
    /// <summary>
    /// The DSP tab of a channel's panel: low-pass filter and resolution enhancement.
    /// </summary>
    public class ChannelOptionsPanelDspTabViewModel : ViewModelBase
    {
        public ChannelOptionsPanelDspTabViewModel(ChannelGroupViewModel channel)
        {
            LowPassFilterOptionViewModel = new ChannelLowPassFilterOptionViewModel(channel);
            ResEnhanceOptionViewModel = new ChannelResEnhanceOptionViewModel(channel);
        }

        public ChannelLowPassFilterOptionViewModel LowPassFilterOptionViewModel { get; }

        public ChannelResEnhanceOptionViewModel ResEnhanceOptionViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            // The two children are released only on an explicit Dispose; after that the base class
            // finishes its own disposal.
            if (disposing)
            {
                LowPassFilterOptionViewModel.Dispose();
                ResEnhanceOptionViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
