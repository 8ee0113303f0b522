using AppKit;

namespace SerialDecodingViews
{
    public partial class ProbeMismatchItemView
    {
        /// <summary>
        /// A side of the row shows its probe panel while its channel is on and has a probe; the
        /// off label while the channel is off; the unavailable label while it is on without one.
        /// </summary>
        private static void OnLabelsVisibilityChanged(NSView probePanel, NSView channelOffLabel, NSView channelUndefinedLabel, bool channelEnabled, bool available)
        {
            probePanel.Hidden = !(channelEnabled && available);
            channelOffLabel.Hidden = channelEnabled;
            channelUndefinedLabel.Hidden = !channelEnabled || available;
        }
    }
}
