using System;
using System.Windows.Input;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.Helpers.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding
{
    /// <summary>
    /// A decoder in the list of the properties sheet: its name and icon; it opens the decoder's
    /// editor or deletes the decoder.
    /// </summary>
    public class SerialDecoderGroupViewModel : ViewModelBase
    {
        public SerialDecoderGroupViewModel(SerialDecoder decoder, int channelIndex, Action<SerialDecoderGroupViewModel> edit, Action<SerialDecoderGroupViewModel> delete)
        {
            Decoder = decoder;
            ChannelIndex = channelIndex;
            ShowSerialDecoderEditor = new ActionCommand(() => edit(this));
            Delete = new ActionCommand(() => delete(this));
        }

        public SerialDecoder Decoder { get; }

        public int ChannelIndex { get; }

        public string VirtualChannelName => Decoder.Name;

        public string IconResourceId => SerialDecodingLocalisations.GetImageResourceID(Decoder.Protocol.Name);

        public ICommand ShowSerialDecoderEditor { get; }

        public ICommand Delete { get; }
    }
}
