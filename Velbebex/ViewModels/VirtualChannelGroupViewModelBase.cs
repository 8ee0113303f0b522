using System;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels
{
    /// <summary>
    /// A channel's row in the properties sheet: its name and colour, which follow the channel's
    /// Name and Colour, and the panel it opens.
    /// </summary>
    public abstract class VirtualChannelGroupViewModelBase : ViewModelBase
    {
        private readonly IDisposable changes;

        protected VirtualChannelGroupViewModelBase(ViewModelBase channel, int channelIndex, Action showPanel)
        {
            ChannelIndex = channelIndex;
            ShowPanel = new ActionCommand(showPanel);
            changes = channel.WhenPropertyChanged.Subscribe(name =>
            {
                if (name == "Name")
                    RaisePropertyChanged(nameof(VirtualChannelName));
                else if (name == nameof(Colour))
                    RaisePropertyChanged(nameof(Colour));
            });
        }

        public int ChannelIndex { get; }

        public abstract string VirtualChannelName { get; }

        public abstract Color Colour { get; }

        public ICommand ShowPanel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                changes.Dispose();
            base.Dispose(disposing);
        }
    }
}
