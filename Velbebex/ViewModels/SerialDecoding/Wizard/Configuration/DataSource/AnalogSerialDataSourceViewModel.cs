/*
 * Shows one of a decoder's data sources, by its index into the protocol, and lets the user pick
 * the engine channel that feeds it. Each channel becomes an item whose selection calls Choose.
 * Choose marks only that item as selected, writes its name into the decoder's sources at this
 * index, and raises notices through OnChannelChanged, which subclasses extend. Create picks the
 * edge subclass for edge sources.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource
{
    /// <summary>
    /// One data source of the decoder being set up: the channel it reads, chosen from the
    /// device's channels.
    /// </summary>
    public class AnalogSerialDataSourceViewModel : ViewModelBase
    {
        public AnalogSerialDataSourceViewModel(SerialDecoder decoder, int index, SerialDecodingEngine engine)
        {
            Decoder = decoder;
            Index = index;
            Engine = engine;
            // Channel items are built once from the engine's channels; the callback ties each item
            // back to this data source.
            foreach (var channel in engine.Channels)
                Channels.Add(new SerialDecodingDataSourceItemViewModel(channel, Choose));
        }

        protected SerialDecoder Decoder { get; }

        protected SerialDecodingEngine Engine { get; }

        public int Index { get; }

        public string Name => Decoder.Protocol.DataSources[Index].Name;

        public ObservableCollection<SerialDecodingDataSourceItemViewModel> Channels { get; } = new ObservableCollection<SerialDecodingDataSourceItemViewModel>();

        public string Channel => Decoder.Sources[Index];

        /// <summary>
        /// A source counts as unset while the decoder holds null at this index.
        /// </summary>
        public bool HasChannel => Channel != null;

        /// <summary>
        /// The view model of a data source, by its kind.
        /// </summary>
        public static AnalogSerialDataSourceViewModel Create(SerialDecoder decoder, int index, SerialDecodingEngine engine)
        {
            switch (decoder.Protocol.DataSources[index].Kind)
            {
                case SerialDataSourceKind.Edge: return new EdgeSerialDataSourceViewModel(decoder, index, engine);
                default: return new AnalogSerialDataSourceViewModel(decoder, index, engine);
            }
        }

        private void Choose(SerialDecodingDataSourceItemViewModel item)
        {
            foreach (var channel in Channels)
                channel.IsSelected = channel == item;
            Decoder.Sources[Index] = item.Name;
            OnChannelChanged();
        }

        /// <summary>
        /// Subclasses override this to refresh members that depend on a channel being set, and call
        /// the base first.
        /// </summary>
        protected virtual void OnChannelChanged()
        {
            RaisePropertyChanged(nameof(Channel));
            RaisePropertyChanged(nameof(HasChannel));
        }
    }
}
