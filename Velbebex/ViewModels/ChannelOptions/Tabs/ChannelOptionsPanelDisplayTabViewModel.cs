/*
 * Groups the three view models behind a channel's display tab. Each one is built from the same
 * channel group and owned by this tab: the constructor creates it, the views bind to its get-only
 * property, and Dispose releases it.
 */
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Tabs
{
    /// <summary>
    /// The display tab of a channel's panel: name, colour and axis scaling.
    /// </summary>
    public class ChannelOptionsPanelDisplayTabViewModel : ViewModelBase
    {
        public ChannelOptionsPanelDisplayTabViewModel(ChannelGroupViewModel channel)
        {
            ChannelNameViewModel = new ChannelNameViewModel(channel);
            ChannelColourViewModel = new ChannelColourViewModel(channel);
            AxisScaleDisplayTabViewModel = new AxisScaleDisplayTabViewModel(channel);
        }

        public ChannelNameViewModel ChannelNameViewModel { get; }

        public ChannelColourViewModel ChannelColourViewModel { get; }

        public AxisScaleDisplayTabViewModel AxisScaleDisplayTabViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            // The children are released only on an explicit Dispose, and this happens before the
            // base class runs its own cleanup.
            if (disposing)
            {
                ChannelNameViewModel.Dispose();
                ChannelColourViewModel.Dispose();
                AxisScaleDisplayTabViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
