/*
 * Keeps the partition count as a unitless EngineeringNumber that starts at 4 and is limited to
 * whole numbers within Range, from 1 to 36. Next and Previous step it by one through Range.Step,
 * and their can-execute reads IsEnabled.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Rulers.Phase
{
    /// <summary>
    /// How many parts the phase rulers divide their span into: a whole number within the range.
    /// </summary>
    public class PhaseRulersPartitionsOptionViewModel : PhaseRulersOptionViewModelBase
    {
        /// <summary>
        /// The field is assigned directly, so the starting 4 bypasses the rounding and clamping in
        /// the setter.
        /// </summary>
        private EngineeringNumber partitionsValue = new EngineeringNumber(4, EngineeringUnit.Empty);

        public PhaseRulersPartitionsOptionViewModel()
        {
            Next = new ActionCommand(() => PartitionsValue = Range.Step(partitionsValue, 1), () => IsEnabled);
            Previous = new ActionCommand(() => PartitionsValue = Range.Step(partitionsValue, -1), () => IsEnabled);
        }

        public Range<EngineeringNumber> Range { get; } =
            new Range<EngineeringNumber>(new EngineeringNumber(1, EngineeringUnit.Empty), new EngineeringNumber(36, EngineeringUnit.Empty));

        public EngineeringNumber PartitionsValue
        {
            get => partitionsValue;
            // Only value.Value is read, so the unit given is dropped. Math.Round sends halves to
            // the even number, so 2.5 gives 2 and 3.5 gives 4, and the rounded number is then
            // clamped into Range.
            set => SetProperty(ref partitionsValue, Range.Clamp(System.Math.Round(value.Value)));
        }

        public ICommand Next { get; }

        public ICommand Previous { get; }
    }
}
