/*
 * Two commands write the group's data-inversion flag directly, and the panel shows it as a pair of
 * opposite states, available only while the channel is enabled.
 */
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// Turns the inversion of a channel's data on or off.
    /// </summary>
    public class ChannelInvertOptionViewModel : ChannelOptionViewModelBase
    {
        public ChannelInvertOptionViewModel(ChannelGroupViewModel channel)
            : base(channel)
        {
            On = new ActionCommand(() => Channel.IsDataInverted = true);
            Off = new ActionCommand(() => Channel.IsDataInverted = false);
            // One flag change raises both states, so the pair never disagree in the view.
            Forward(nameof(ChannelGroupViewModel.IsDataInverted), nameof(IsInverted), nameof(IsNotInverted));
            Forward(nameof(ChannelGroupViewModel.IsEnabled), nameof(IsAvailable));
        }

        public ICommand On { get; }

        public ICommand Off { get; }

        public bool IsInverted => Channel.IsDataInverted;

        public bool IsNotInverted => !Channel.IsDataInverted;

        public bool IsAvailable => Channel.IsEnabled;
    }
}
