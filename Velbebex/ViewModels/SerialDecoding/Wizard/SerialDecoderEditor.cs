using System;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration;
using Velbebex.ViewModels.SerialDecoding.Wizard.Decoders;
using Velbebex.ViewModels.SerialDecoding.Wizard.Display;

namespace Velbebex.ViewModels.SerialDecoding.Wizard
{
    /// <summary>
    /// The pages that set up a decoder: its protocol, then its data sources and options, then how
    /// it is shown. Choosing another protocol sets the decoder to it and shows its data sources
    /// and options. The pages are shown as one guided flow, whose Finish and Cancel close the
    /// editor.
    /// </summary>
    public class SerialDecoderEditor : ViewModelBase
    {
        private readonly IDisposable protocolChanges;
        private readonly IDisposable closing;

        public SerialDecoderEditor(SerialDecoder decoder, SerialDecodingEngine engine, Action finish, Action closed)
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
            Lightbox = new TabbedLightboxViewModel(new ValidatingTabViewModelBase[] { Decoders, Configuration, Display }, finish);
            closing = Lightbox.WhenPropertyChanged.Subscribe(name =>
            {
                if (name == nameof(TabbedLightboxViewModel.IsClosed))
                    closed();
            });
        }

        public SerialDecoder Decoder { get; }

        public SerialDecodingDecodersViewModel Decoders { get; }

        public SerialDecodingConfigurationViewModel Configuration { get; }

        public SerialDecodingDisplayViewModel Display { get; }

        public TabbedLightboxViewModel Lightbox { get; }

        public bool CanFinish => Configuration.IsValid && Display.IsValid;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                protocolChanges.Dispose();
                closing.Dispose();
                Lightbox.Dispose();
                Decoders.Dispose();
                Configuration.Dispose();
                Display.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
