using System.Collections.ObjectModel;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration
{
    /// <summary>
    /// The configuration page: the data sources and advanced options of the decoder's protocol.
    /// </summary>
    public class SerialDecodingConfigurationViewModel : ViewModelBase
    {
        private readonly SerialDecodingEngine engine;

        public SerialDecodingConfigurationViewModel(SerialDecoder decoder, SerialDecodingEngine engine)
        {
            this.engine = engine;
            Load(decoder);
        }

        public SerialDecoder Decoder { get; private set; }

        public ObservableCollection<AnalogSerialDataSourceViewModel> DataSources { get; } = new ObservableCollection<AnalogSerialDataSourceViewModel>();

        public ObservableCollection<AdvancedOptionViewModelBase> AdvancedOptions { get; } = new ObservableCollection<AdvancedOptionViewModelBase>();

        /// <summary>
        /// Shows the data sources and options of a decoder, in place of those shown.
        /// </summary>
        public void Load(SerialDecoder decoder)
        {
            Decoder = decoder;
            foreach (var item in DataSources)
                item.Dispose();
            foreach (var item in AdvancedOptions)
                item.Dispose();
            DataSources.Clear();
            AdvancedOptions.Clear();
            for (var i = 0; i < decoder.Protocol.DataSources.Count; i++)
                DataSources.Add(AnalogSerialDataSourceViewModel.Create(decoder, i, engine));
            foreach (var option in decoder.Options)
                AdvancedOptions.Add(AdvancedOptionViewModelBase.Create(option));
        }
    }
}
