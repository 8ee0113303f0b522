using System;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>
    /// A reference waveform's row in the properties sheet: its name and colour, following the
    /// waveform's, and the options panel it opens.
    /// </summary>
    public class ReferenceWaveformGroupViewModel : ViewModelBase
    {
        private readonly ReferenceWaveformOptionsViewModel options;
        private readonly IDisposable changes;

        public ReferenceWaveformGroupViewModel(ReferenceWaveformOptionsViewModel options, int channelIndex, Action showPanel)
        {
            this.options = options;
            ChannelIndex = channelIndex;
            ShowPanel = new ActionCommand(showPanel);
            changes = options.WhenPropertyChanged.Subscribe(name =>
            {
                if (name == nameof(ReferenceWaveformOptionsViewModel.Name))
                    RaisePropertyChanged(nameof(VirtualChannelName));
                else if (name == nameof(ReferenceWaveformOptionsViewModel.Colour))
                    RaisePropertyChanged(nameof(Colour));
            });
        }

        public int ChannelIndex { get; }

        public string VirtualChannelName => options.Name;

        public Color Colour => options.Colour;

        public ICommand ShowPanel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                changes.Dispose();
            base.Dispose(disposing);
        }
    }
}
