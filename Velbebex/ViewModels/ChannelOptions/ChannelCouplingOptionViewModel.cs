using System;
using System.Collections.ObjectModel;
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

        /// <summary>
        /// The coupling's name; a name that is no coupling is ignored.
        /// </summary>
        public string Coupling
        {
            get => Channel.Coupling.ToString();
            set
            {
                if (Enum.TryParse(value, out Coupling coupling) && Enum.IsDefined(typeof(Coupling), coupling))
                    Channel.Coupling = coupling;
            }
        }

        public ObservableCollection<string> CouplingChoices { get; } = new ObservableCollection<string>(Enum.GetNames(typeof(Coupling)));

        public bool IsAvailable => Channel.IsEnabled;
    }
}
