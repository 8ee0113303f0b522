/*
 * Wraps one protocol as a selectable choice. Its command hands the choice to the owning page's
 * callback, which decides the selection; IsSelected only records and reports the result.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Decoders
{
    /// <summary>
    /// One protocol the engine decodes, offered as a choice of the decoders page.
    /// </summary>
    public class SerialDecoderChoiceViewModel : ViewModelBase
    {
        private bool isSelected;

        public SerialDecoderChoiceViewModel(SerialProtocol protocol, Action<SerialDecoderChoiceViewModel> selected)
        {
            Protocol = protocol;
            SelectCommand = new ActionCommand(() => selected(this));
        }

        public SerialProtocol Protocol { get; }

        public string Name => Protocol.Name;

        public bool IsSelected
        {
            get => isSelected;
            // SetProperty stores and notifies; the page sets this on every choice whenever one is
            // picked.
            set => SetProperty(ref isSelected, value);
        }

        public ICommand SelectCommand { get; }
    }
}
