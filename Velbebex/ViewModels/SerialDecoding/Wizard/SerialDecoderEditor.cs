using System;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration;
using Velbebex.ViewModels.SerialDecoding.Wizard.Decoders;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;

namespace Velbebex.ViewModels.SerialDecoding.Wizard
{
    /// <summary>
    /// The pages that set up a decoder: its protocol, then its data sources and options, then how
    /// it is shown. Choosing another protocol sets the decoder to it and shows its data sources
    /// and options.
    /// </summary>
    public class SerialDecoderEditor : ViewModelBase
    {
        private readonly IDisposable protocolChanges;

        public SerialDecoderEditor(SerialDecoder decoder, SerialDecodingEngine engine)
        {
            Decoder = decoder;
            Decoders = new SerialDecodingDecodersViewModel(decoder.Protocol);
            Configuration = new SerialDecodingConfigurationViewModel(decoder, engine);
            Display = new SerialDecodingDisplayViewModel(decoder, engine);
            protocolChanges = Decoders.WhenPropertyChanged.Subscribe(name =>
            {
                if (name != nameof(SerialDecodingDecodersViewModel.Selected) || Decoders.Selected == Decoder.Protocol)
                    return;
                Decoder.SetProtocol(Decoders.Selected);
                Configuration.Load(Decoder);
                Display.SerialDecodingNameOptionViewModel.Invalidate();
            });
        }

        public SerialDecoder Decoder { get; }

        public SerialDecodingDecodersViewModel Decoders { get; }

        public SerialDecodingConfigurationViewModel Configuration { get; }

        public SerialDecodingDisplayViewModel Display { get; }

        /// <summary>
        /// The decoder can be added once it has a valid name and a channel on its first data
        /// source.
        /// </summary>
        public bool CanFinish => Display.SerialDecodingNameOptionViewModel.IsValid && Decoder.Sources.Length > 0 && Decoder.Sources[0] != null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                protocolChanges.Dispose();
                Decoders.Dispose();
                Configuration.Dispose();
                Display.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
