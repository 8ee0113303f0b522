/*
 * Holds one bound of a custom phase ruler span as a unitless number kept within -3600 to 3600,
 * clamping both the starting value and every value set. Next and Previous step it by one through
 * the range and are enabled only while IsEnabled, which comes from the base class.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Rulers.Phase.Custom
{
    /// <summary>
    /// A custom bound of the phase rulers' span, stepped by one unit within its range.
    /// </summary>
    public abstract class PhaseRulersBoundaryOptionViewModelBase : PhaseRulersOptionViewModelBase
    {
        private EngineeringNumber boundaryValue;

        protected PhaseRulersBoundaryOptionViewModelBase(double value)
        {
            // Range is already set here because property initialisers run before the constructor
            // body. The field is assigned directly, so no change is raised.
            boundaryValue = Range.Clamp(value);
            Next = new ActionCommand(() => BoundaryValue = Range.Step(boundaryValue, 1), () => IsEnabled);
            Previous = new ActionCommand(() => BoundaryValue = Range.Step(boundaryValue, -1), () => IsEnabled);
        }

        public Range<EngineeringNumber> Range { get; } =
            new Range<EngineeringNumber>(new EngineeringNumber(-3600, EngineeringUnit.Empty), new EngineeringNumber(3600, EngineeringUnit.Empty));

        public EngineeringNumber BoundaryValue
        {
            get => boundaryValue;
            // Clamped on every set, so a value such as 4000 is held within -3600 to 3600.
            set => SetProperty(ref boundaryValue, Range.Clamp(value.Value));
        }

        public ICommand Next { get; }

        public ICommand Previous { get; }
    }
}
