/*
 * Gives the panel three exclusive states (off, manual range and auto range), read from the group's
 * enabled and auto-range flags and set by three commands.
 */
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// Switches a channel off, on with a range chosen by hand, or on with automatic ranging.
    /// </summary>
    public class ChannelEnabledOptionViewModel : ChannelOptionViewModelBase
    {
        public ChannelEnabledOptionViewModel(ChannelGroupViewModel channel)
            : base(channel)
        {
            SetOff = new ActionCommand(() => Channel.IsEnabled = false);
            SetManual = new ActionCommand(() => Set(false));
            SetAuto = new ActionCommand(() => Set(true));
            // IsOff reads only IsEnabled, so an auto-range change raises just IsManual and IsAuto.
            Forward(nameof(ChannelGroupViewModel.IsEnabled), nameof(IsOff), nameof(IsManual), nameof(IsAuto));
            Forward(nameof(ChannelGroupViewModel.IsAutoRange), nameof(IsManual), nameof(IsAuto));
        }

        public ICommand SetOff { get; }

        public ICommand SetManual { get; }

        public ICommand SetAuto { get; }

        public bool IsOff => !Channel.IsEnabled;

        public bool IsManual => Channel.IsEnabled && !Channel.IsAutoRange;

        public bool IsAuto => Channel.IsEnabled && Channel.IsAutoRange;

        private void Set(bool auto)
        {
            // Auto-range is set before the channel is switched on, so the states raised by
            // enabling already read the new mode; SetOff leaves the mode as it was.
            Channel.IsAutoRange = auto;
            Channel.IsEnabled = true;
        }
    }
}
