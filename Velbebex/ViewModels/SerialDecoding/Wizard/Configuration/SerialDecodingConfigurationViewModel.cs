/*
 * Builds the configuration page from a decoder: one data-source view model for each protocol data
 * source and one option view model for each decoder option. Load can be called again with another
 * decoder; it disposes the old view models and subscription before rebuilding. The page is valid
 * while the first data source has a channel, and this is tracked through a subscription to that
 * source's property changes.
 */
using System.Collections.ObjectModel;
using Velbebex.GarraRio.SerialDecoding;
using System;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration
{
    /// <summary>
    /// The configuration page: the data sources and advanced options of the decoder's protocol;
    /// it is complete once the first data source has a channel.
    /// </summary>
    public class SerialDecodingConfigurationViewModel : ValidatingTabViewModelBase
    {
        private readonly SerialDecodingEngine engine;
        private IDisposable channelChanges;

        public SerialDecodingConfigurationViewModel(SerialDecoder decoder, SerialDecodingEngine engine)
            : base("SerialDecoding.Configuration", "IconsImages.SerialDecoding_Configuration")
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
            // Drops the old subscription first, so the previous first source stops updating
            // IsValid.
            channelChanges?.Dispose();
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
            // The protocol must have at least one data source, or this index throws.
            var first = DataSources[0];
            IsValid = first.HasChannel;
            // Any property change of the first source, not only Channel, rechecks validity.
            channelChanges = first.WhenPropertyChanged.Subscribe(_ => IsValid = first.HasChannel);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The constructor's Load call sets channelChanges, so it is never null here.
                channelChanges.Dispose();
                foreach (var item in DataSources)
                    item.Dispose();
                foreach (var item in AdvancedOptions)
                    item.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
