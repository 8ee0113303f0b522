using System;
using Velbebex.Common.Types.Drawing;

namespace Velbebex.ViewModels.MathsChannels
{
    /// <summary>
    /// A maths channel's row in the properties sheet, which opens the maths channels panel.
    /// </summary>
    public class MathsChannelGroupViewModel : VirtualChannelGroupViewModelBase
    {
        private readonly MathsChannelOptionsViewModel channel;

        public MathsChannelGroupViewModel(MathsChannelOptionsViewModel channel, int channelIndex, Action showPanel)
            : base(channel, channelIndex, showPanel)
        {
            this.channel = channel;
        }

        public override string VirtualChannelName => channel.Name;

        public override Color Colour => channel.Colour;
    }
}
