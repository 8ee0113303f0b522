/*
 * Edits the decoder's name and judges it valid when it is not blank and no other decoder of the
 * engine shares it, ignoring surrounding spaces and letter case.
 */
using System;
using System.Linq;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Display
{
    /// <summary>
    /// The decoder's name: valid when it is not blank and no other decoder of the engine has it.
    /// </summary>
    public class SerialDecodingNameOptionViewModel : ViewModelBase
    {
        private readonly SerialDecoder decoder;
        private readonly SerialDecodingEngine engine;

        public SerialDecodingNameOptionViewModel(SerialDecoder decoder, SerialDecodingEngine engine)
        {
            this.decoder = decoder;
            this.engine = engine;
        }

        public string Name
        {
            get => decoder.Name;
            set
            {
                if (decoder.Name == value)
                    return;
                // A null name is stored as empty, and an empty name then reads as invalid.
                decoder.Name = value ?? string.Empty;
                RaisePropertyChanged();
                // Validity depends on the name, so it is announced together with it.
                RaisePropertyChanged(nameof(IsValid));
            }
        }

        /// <summary>
        /// Names are trimmed and compared case-insensitively by the current culture, so " Bus "
        /// clashes with "bus"; the decoder itself is skipped by reference.
        /// </summary>
        public bool IsValid => !string.IsNullOrWhiteSpace(decoder.Name)
            && !engine.Decoders.Any(d => d != decoder && string.Equals(d.Name.Trim(), decoder.Name.Trim(), StringComparison.CurrentCultureIgnoreCase));
    }
}
