/*
 * Presents one channel's label: name and colour are read live from the channel group, while notes
 * and status are held only here. It subscribes to the group's property changes to raise Name and
 * ChannelColor again, owns the label list box view model, and releases both when disposed.
 */
using System;
using System.Collections.ObjectModel;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// A channel's label: its name and colour, the notes written on it and its status, chosen from
    /// the statuses; a label from the preset list renames the channel.
    /// </summary>
    public class ChannelLabelInformationViewModel : ViewModelBase
    {
        private readonly ChannelGroupViewModel channel;
        private readonly IDisposable channelChanges;
        private string notes = string.Empty;
        /// <summary>
        /// Starts as Unknown, which is one of the choices, so the status is always a listed one.
        /// </summary>
        private string currentStatus = ChannelLabelStatus.Unknown.ToString();

        public ChannelLabelInformationViewModel(ChannelGroupViewModel channel)
        {
            this.channel = channel;
            // Choices are the enum's names in declared order: Unknown, Good, Bad.
            foreach (ChannelLabelStatus status in Enum.GetValues(typeof(ChannelLabelStatus)))
                StatusChoices.Add(status.ToString());
            ChannelLabelAutoCompleteListBoxVm = new ChannelLabelAutoCompleteListBoxViewModel(channel);
            channelChanges = channel.WhenPropertyChanged.Subscribe(name =>
            {
                // Only the two group properties this view shows are passed on; others are dropped.
                if (name == nameof(ChannelGroupViewModel.ChannelName))
                    RaisePropertyChanged(nameof(Name));
                else if (name == nameof(ChannelGroupViewModel.Color))
                    RaisePropertyChanged(nameof(ChannelColor));
            });
        }

        public string Name => channel.ChannelName;

        public Color ChannelColor => channel.Color;

        public string Notes
        {
            get => notes;
            // Null becomes an empty string, so Notes is never null.
            set => SetProperty(ref notes, value ?? string.Empty);
        }

        public ObservableCollection<string> StatusChoices { get; } = new ObservableCollection<string>();

        /// <summary>
        /// The status, one of <see cref="StatusChoices"/>; any other text is not taken.
        /// </summary>
        public string CurrentStatus
        {
            get => currentStatus;
            set
            {
                // Text not in the list, null included, is dropped with no change raised.
                if (StatusChoices.Contains(value))
                    SetProperty(ref currentStatus, value);
            }
        }

        public ChannelLabelAutoCompleteListBoxViewModel ChannelLabelAutoCompleteListBoxVm { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                channelChanges.Dispose();
                ChannelLabelAutoCompleteListBoxVm.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
