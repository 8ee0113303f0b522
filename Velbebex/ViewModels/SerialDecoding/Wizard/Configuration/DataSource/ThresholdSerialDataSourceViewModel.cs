/*
 * Holds a data source's threshold on the decoder, clamped to plus or minus the engine's limit,
 * with step commands that are enabled only once a channel is set.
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
    /// A data source read against a threshold, which can be set once a channel is chosen; an edge
    /// data source is one.
    /// </summary>
    public abstract class ThresholdSerialDataSourceViewModel : AnalogSerialDataSourceViewModel
    {
        protected ThresholdSerialDataSourceViewModel(SerialDecoder decoder, int index, SerialDecodingEngine engine) : base(decoder, index, engine)
        {
            // The range runs from the negated limit to the limit, so a limit of 5 gives -5 to 5.
            ThresholdRange = new Range<EngineeringNumber>(Number(-engine.ThresholdLimit), Number(engine.ThresholdLimit));
            IncreaseThreshold = new ActionCommand(() => Threshold = Number(Decoder.Threshold + Engine.ThresholdStep), () => ThresholdEnabled);
            DecreaseThreshold = new ActionCommand(() => Threshold = Number(Decoder.Threshold - Engine.ThresholdStep), () => ThresholdEnabled);
        }

        public Range<EngineeringNumber> ThresholdRange { get; }

        public EngineeringNumber Threshold
        {
            get => Number(Decoder.Threshold);
            set
            {
                // Clamping matches ThresholdRange: with a limit of 5, setting 7 stores 5 and
                // setting -9 stores -5; a result already held raises nothing.
                var held = Math.Max(-Engine.ThresholdLimit, Math.Min(Engine.ThresholdLimit, value.Value));
                if (held == Decoder.Threshold)
                    return;
                Decoder.Threshold = held;
                RaisePropertyChanged();
            }
        }

        public bool ThresholdEnabled => HasChannel;

        public ICommand IncreaseThreshold { get; }

        public ICommand DecreaseThreshold { get; }

        /// <summary>
        /// Raises the base notices first, then tells the step commands to requery, because their
        /// can-execute depends on HasChannel.
        /// </summary>
        protected override void OnChannelChanged()
        {
            base.OnChannelChanged();
            RaisePropertyChanged(nameof(ThresholdEnabled));
            ((ActionCommand)IncreaseThreshold).RaiseCanExecuteChanged();
            ((ActionCommand)DecreaseThreshold).RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Unitless wrapper, used for the threshold and, in the edge subclass, for the hysteresis.
        /// </summary>
        protected static EngineeringNumber Number(double value) => new EngineeringNumber(value, EngineeringUnit.Empty);
    }
}
