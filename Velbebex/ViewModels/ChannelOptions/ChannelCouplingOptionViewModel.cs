using System;
using Velbebex.Interfaces.DalDefinitions;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// The input coupling of a channel, chosen from every coupling there is.
    /// </summary>
    public class ChannelCouplingOptionViewModel : ChannelOptionViewModelBase
    {
        public ChannelCouplingOptionViewModel(ChannelGroupViewModel channel)
            : base(channel)
        {
            Forward(nameof(ChannelGroupViewModel.Coupling), nameof(Coupling));
            Forward(nameof(ChannelGroupViewModel.IsEnabled), nameof(IsAvailable));
        }

        public Coupling Coupling
        {
            get => Channel.Coupling;
            set => Channel.Coupling = value;
        }

        public Coupling[] CouplingChoices { get; } = (Coupling[])Enum.GetValues(typeof(Coupling));

        public bool IsAvailable => Channel.IsEnabled;
    }
}
