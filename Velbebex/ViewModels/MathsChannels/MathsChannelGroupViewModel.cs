using System;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MathsChannels
{
    /// <summary>
    /// A maths channel's row in the properties sheet: its name and colour, following the
    /// channel's, and the maths channels panel it opens.
    /// </summary>
    public class MathsChannelGroupViewModel : ViewModelBase
    {
        private readonly MathsChannelOptionsViewModel channel;
        private readonly IDisposable changes;

        public MathsChannelGroupViewModel(MathsChannelOptionsViewModel channel, int channelIndex, Action showPanel)
        {
            this.channel = channel;
            ChannelIndex = channelIndex;
            ShowPanel = new ActionCommand(showPanel);
            changes = channel.WhenPropertyChanged.Subscribe(name =>
            {
                if (name == nameof(MathsChannelOptionsViewModel.Name))
                    RaisePropertyChanged(nameof(VirtualChannelName));
                else if (name == nameof(MathsChannelOptionsViewModel.Colour))
                    RaisePropertyChanged(nameof(Colour));
            });
        }

        public int ChannelIndex { get; }

        public string VirtualChannelName => channel.Name;

        public Color Colour => channel.Colour;

        public ICommand ShowPanel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                changes.Dispose();
            base.Dispose(disposing);
        }
    }
}
