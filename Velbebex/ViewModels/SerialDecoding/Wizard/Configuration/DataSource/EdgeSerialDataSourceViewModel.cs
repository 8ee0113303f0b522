/*
 * Adds a hysteresis and an inverted flag to the threshold data source, both stored on the decoder;
 * the hysteresis is kept between zero and the engine's limit. Their commands can run only while a
 * channel is chosen. The channel-change hook refreshes the enabled flags and each command's
 * can-execute state, so bound buttons become active once a channel is picked.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource
{
    /// <summary>
    /// A data source read by its edges: a threshold with a hysteresis, and the signal inverted or
    /// not, all set once a channel is chosen.
    /// </summary>
    public class EdgeSerialDataSourceViewModel : ThresholdSerialDataSourceViewModel
    {
        public EdgeSerialDataSourceViewModel(SerialDecoder decoder, int index, SerialDecodingEngine engine) : base(decoder, index, engine)
        {
            HysteresisRange = new Range<EngineeringNumber>(Number(0), Number(engine.HysteresisLimit));
            // Steps by the engine's hysteresis step and lets the setter clamp it: with a limit of
            // 1 and a step of 0.3, stepping up from 0.9 gives 1.2, which is held at 1.
            IncreaseHysteresis = new ActionCommand(() => Hysteresis = Number(Decoder.Hysteresis + Engine.HysteresisStep), () => HysteresisEnabled);
            DecreaseHysteresis = new ActionCommand(() => Hysteresis = Number(Decoder.Hysteresis - Engine.HysteresisStep), () => HysteresisEnabled);
            InvertOn = new ActionCommand(() => SetInverted(true), () => InvertEnabled);
            InvertOff = new ActionCommand(() => SetInverted(false), () => InvertEnabled);
        }

        public Range<EngineeringNumber> HysteresisRange { get; }

        public EngineeringNumber Hysteresis
        {
            get => Number(Decoder.Hysteresis);
            set
            {
                // Clamped to 0..HysteresisLimit; a result already held returns without notice.
                var held = Math.Max(0, Math.Min(Engine.HysteresisLimit, value.Value));
                if (held == Decoder.Hysteresis)
                    return;
                Decoder.Hysteresis = held;
                RaisePropertyChanged();
            }
        }

        public bool HysteresisEnabled => HasChannel;

        public bool InvertEnabled => HasChannel;

        public bool IsInverted => Decoder.Inverted;

        public bool IsNotInverted => !Decoder.Inverted;

        public ICommand IncreaseHysteresis { get; }

        public ICommand DecreaseHysteresis { get; }

        public ICommand InvertOn { get; }

        public ICommand InvertOff { get; }

        /// <summary>
        /// Does nothing when the flag is unchanged; otherwise it raises both opposite properties.
        /// </summary>
        private void SetInverted(bool inverted)
        {
            if (Decoder.Inverted == inverted)
                return;
            Decoder.Inverted = inverted;
            RaisePropertyChanged(nameof(IsInverted));
            RaisePropertyChanged(nameof(IsNotInverted));
        }

        protected override void OnChannelChanged()
        {
            base.OnChannelChanged();
            RaisePropertyChanged(nameof(HysteresisEnabled));
            RaisePropertyChanged(nameof(InvertEnabled));
            // Each is cast to ActionCommand, the type the constructor created, to raise its
            // can-execute change.
            foreach (var command in new[] { IncreaseHysteresis, DecreaseHysteresis, InvertOn, InvertOff })
                ((ActionCommand)command).RaiseCanExecuteChanged();
        }
    }
}
