using System;
using Velbebex.Common.Types.Drawing;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>
    /// A reference waveform's row in the properties sheet, which opens the reference waveforms
    /// panel.
    /// </summary>
    public class ReferenceWaveformGroupViewModel : VirtualChannelGroupViewModelBase
    {
        private readonly ReferenceWaveformOptionsViewModel options;

        public ReferenceWaveformGroupViewModel(ReferenceWaveformOptionsViewModel options, int channelIndex, Action showPanel)
            : base(options, channelIndex, showPanel)
        {
            this.options = options;
        }

        public override string VirtualChannelName => options.Name;

        public override Color Colour => options.Colour;
    }
}
