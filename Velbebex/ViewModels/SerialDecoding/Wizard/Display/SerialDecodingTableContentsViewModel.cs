/*
 * Shows the decoder's AllBuffers flag as two opposite choices, all buffers or the current one,
 * each set by its own command.
 */
using System.Windows.Input;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Display
{
    /// <summary>
    /// Whether the decoder's table holds the packets of every buffer or of the current one.
    /// </summary>
    public class SerialDecodingTableContentsViewModel : ViewModelBase
    {
        private readonly SerialDecoder decoder;

        public SerialDecodingTableContentsViewModel(SerialDecoder decoder)
        {
            this.decoder = decoder;
            AllBuffersSelectionCommand = new ActionCommand(() => Set(true));
            CurrentBufferSelectionCommand = new ActionCommand(() => Set(false));
        }

        /// <summary>
        /// Both flags read the decoder directly, so they always disagree.
        /// </summary>
        public bool ShowAllBuffers => decoder.AllBuffers;

        public bool ShowCurrentBuffer => !decoder.AllBuffers;

        public ICommand AllBuffersSelectionCommand { get; }

        public ICommand CurrentBufferSelectionCommand { get; }

        /// <summary>
        /// Writes only on a real change, then announces both flags, since each is the other's
        /// negation.
        /// </summary>
        private void Set(bool allBuffers)
        {
            if (decoder.AllBuffers == allBuffers)
                return;
            decoder.AllBuffers = allBuffers;
            RaisePropertyChanged(nameof(ShowAllBuffers));
            RaisePropertyChanged(nameof(ShowCurrentBuffer));
        }
    }
}
