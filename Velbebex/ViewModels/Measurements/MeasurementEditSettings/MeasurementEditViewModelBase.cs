/*
 * Shared base for measurement settings. It keeps two choice lists, one of the given channels'
 * names and one of the MeasurementTypes names, and a scope chosen by name from MeasurementScope.
 * Choosing in either list raises the matching property. Setting the scope raises Scope and the
 * window option's visibility, which derived classes may widen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio.Channels;
using Velbebex.Interfaces.Measurements;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Base;

namespace Velbebex.ViewModels.Measurements.MeasurementEditSettings
{
    /// <summary>
    /// The settings of one measurement: the channel it is taken on, whether it covers the whole
    /// trace or the part between the rulers, and which view's rulers.
    /// </summary>
    public abstract class MeasurementEditViewModelBase : ViewModelBase
    {
        private readonly IReadOnlyList<StandInChannel> channels;
        private readonly ChoiceList channelChoices;
        private readonly ChoiceList windows;
        private MeasurementScope scope = MeasurementScope.WholeTrace;

        protected MeasurementEditViewModelBase(string heading, IReadOnlyList<StandInChannel> channels, StandInChannel channel)
        {
            Heading = heading;
            this.channels = channels;
            // The passed channel's name is the starting choice; each later choice raises Channel,
            // which is looked up again by name.
            channelChoices = new ChoiceList(channels.Select(c => c.Name), channel.Name, _ => RaisePropertyChanged(nameof(Channel)));
            // The view choice starts on MeasurementTypes.Scope.
            windows = new ChoiceList(Enum.GetNames(typeof(MeasurementTypes)), MeasurementTypes.Scope.ToString(), _ => RaisePropertyChanged(nameof(MeasurementWindow)));
        }

        public string Heading { get; }

        public ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> ChannelChoices => channelChoices.Items;

        public int ChannelColumns => channels.Count;

        /// <summary>
        /// First throws when the selected name matches no channel, so the starting channel must be
        /// in channels; with duplicate names the first one wins.
        /// </summary>
        public StandInChannel Channel => channels.First(c => c.Name == channelChoices.Selected);

        public ObservableCollection<string> ScopeChoices { get; } = new ObservableCollection<string>(Enum.GetNames(typeof(MeasurementScope)));

        public MeasurementScope Scope => scope;

        public string SelectedScope
        {
            get => scope.ToString();
            set
            {
                // A string that is not a MeasurementScope name is ignored, and setting the same
                // scope raises nothing further.
                if (!Enum.TryParse(value, out MeasurementScope chosen) || !SetProperty(ref scope, chosen))
                    return;
                RaisePropertyChanged(nameof(Scope));
                // Raised here so that an override adding other conditions is re-read too.
                RaisePropertyChanged(nameof(IsMeasurementWindowOptionVisible));
            }
        }

        public bool IsMeasurementScopeOptionVisible => true;

        /// <summary>
        /// The rulers' view is asked for only while the rulers bound the measurement.
        /// </summary>
        public virtual bool IsMeasurementWindowOptionVisible => scope == MeasurementScope.BetweenRulers;

        public ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> MeasurementWindows => windows.Items;

        public string MeasurementWindow => windows.Selected;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Both lists own their items and dispose them.
                channelChoices.Dispose();
                windows.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
