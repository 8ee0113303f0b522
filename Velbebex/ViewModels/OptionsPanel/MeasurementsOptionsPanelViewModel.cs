/*
 * Builds an add button for every measurement kind, sorted into one of four groups by its category,
 * and a choice list of channel names that starts on the first channel. Pressing an add button
 * looks up the chosen channel by name, builds that kind's edit settings from all the channels and
 * the chosen one, and adds a new lozenge to the grid. The panel disposes the choice list and the
 * add buttons it made; the channel list and grid it is given are left alone.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio.Channels;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Base;
using Velbebex.ViewModels.Measurements;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// Adding measurements: the channel a new measurement is taken on, and the measurements of
    /// each group; adding one puts it in the grid on the chosen channel.
    /// </summary>
    public class MeasurementsOptionsPanelViewModel : ViewModelBase
    {
        private readonly IReadOnlyList<StandInChannel> channels;
        private readonly MeasurementMainGridViewModel grid;
        private readonly ChoiceList channelChoices;

        public MeasurementsOptionsPanelViewModel(IReadOnlyList<StandInChannel> channels, MeasurementMainGridViewModel grid)
        {
            this.channels = channels;
            this.grid = grid;
            // An empty channel list fails here at channels[0].
            channelChoices = new ChoiceList(channels.Select(c => c.Name), channels[0].Name, null);
            foreach (MeasurementKind kind in Enum.GetValues(typeof(MeasurementKind)))
                GroupOf(MeasurementDefinitions.CategoryOf(kind)).Add(new MeasurementAddViewModel(kind, Add));
        }

        public ISynchronizedCollection<SynchronizedChoiceItemViewModelBase> ChannelChoices => channelChoices.Items;

        public int ChannelColumns => channels.Count;

        public ObservableCollection<MeasurementAddViewModel> BasicMeasurements { get; } = new ObservableCollection<MeasurementAddViewModel>();

        public ObservableCollection<MeasurementAddViewModel> SpectrumMeasurements { get; } = new ObservableCollection<MeasurementAddViewModel>();

        public ObservableCollection<MeasurementAddViewModel> AmplitudeMeasurements { get; } = new ObservableCollection<MeasurementAddViewModel>();

        public ObservableCollection<MeasurementAddViewModel> TimeMeasurements { get; } = new ObservableCollection<MeasurementAddViewModel>();

        private ObservableCollection<MeasurementAddViewModel> GroupOf(MeasurementCategory category)
        {
            switch (category)
            {
                // Any category not named in these cases falls to the default and is shown among
                // the time measurements.
                case MeasurementCategory.BasicMeasurements: return BasicMeasurements;
                case MeasurementCategory.SpectrumMeasurements: return SpectrumMeasurements;
                case MeasurementCategory.AmplitudeMeasurements: return AmplitudeMeasurements;
                default: return TimeMeasurements;
            }
        }

        private void Add(MeasurementKind kind)
        {
            // First throws when no channel has the selected name. If two channels share a name,
            // the earlier one in the list is used. For example, with channels A and B and B
            // selected, the settings are made for B but still see both channels.
            var channel = channels.First(c => c.Name == channelChoices.Selected);
            grid.Add(new MeasurementLozengeViewModel(kind, MeasurementDefinitions.CreateEditSettings(kind, channels, channel), grid));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                channelChoices.Dispose();
                foreach (var item in BasicMeasurements.Concat(SpectrumMeasurements).Concat(AmplitudeMeasurements).Concat(TimeMeasurements))
                    item.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
