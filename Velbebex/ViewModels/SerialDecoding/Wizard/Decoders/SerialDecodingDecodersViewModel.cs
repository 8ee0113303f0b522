using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Decoders
{
    /// <summary>
    /// The decoders page: the engine's protocols, one of which is chosen.
    /// </summary>
    public class SerialDecodingDecodersViewModel : ViewModelBase
    {
        private SerialProtocol selected;

        public SerialDecodingDecodersViewModel(SerialProtocol selected)
        {
            foreach (var protocol in SerialDecodingEngine.Protocols)
                SerialDecoders.Add(new SerialDecoderChoiceViewModel(protocol, Select));
            Select(SerialDecoders.First(c => c.Protocol == selected));
        }

        public ObservableCollection<SerialDecoderChoiceViewModel> SerialDecoders { get; } = new ObservableCollection<SerialDecoderChoiceViewModel>();

        public SerialProtocol Selected
        {
            get => selected;
            private set => SetProperty(ref selected, value);
        }

        private void Select(SerialDecoderChoiceViewModel choice)
        {
            foreach (var item in SerialDecoders)
                item.IsSelected = item == choice;
            Selected = choice.Protocol;
        }
    }
}
