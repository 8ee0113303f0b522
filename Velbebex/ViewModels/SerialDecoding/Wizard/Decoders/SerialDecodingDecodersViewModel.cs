/*
 * Lists every protocol the engine decodes as a choice, keeps exactly one selected, and exposes
 * that choice's protocol as Selected.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Decoders
{
    /// <summary>
    /// The decoders page: the engine's protocols, one of which is chosen.
    /// </summary>
    public class SerialDecodingDecodersViewModel : ValidatingTabViewModelBase
    {
        private SerialProtocol selected;

        public SerialDecodingDecodersViewModel(SerialProtocol selected)
            : base("SerialDecoding.Decoders", "IconsImages.SerialDecoding_Decoders")
        {
            foreach (var protocol in SerialDecodingEngine.Protocols)
                SerialDecoders.Add(new SerialDecoderChoiceViewModel(protocol, Select));
            // The protocol passed in must be among the engine's protocols, or First throws; it
            // becomes the first selection.
            Select(SerialDecoders.First(c => c.Protocol == selected));
        }

        public ObservableCollection<SerialDecoderChoiceViewModel> SerialDecoders { get; } = new ObservableCollection<SerialDecoderChoiceViewModel>();

        public SerialProtocol Selected
        {
            get => selected;
            // Set only through Select, so Selected and the choices' flags stay in step.
            private set => SetProperty(ref selected, value);
        }

        private void Select(SerialDecoderChoiceViewModel choice)
        {
            // Each choice's flag is reset, so only the picked choice stays selected.
            foreach (var item in SerialDecoders)
                item.IsSelected = item == choice;
            Selected = choice.Protocol;
        }
    }
}
