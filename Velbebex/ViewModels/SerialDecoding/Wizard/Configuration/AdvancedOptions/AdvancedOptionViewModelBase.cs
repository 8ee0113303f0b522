/*
 * Wraps each engine option in a view model picked by the option's kind, and keeps numeric values
 * within the option's limits. Create maps the kind to a subclass; the numeric subclasses' commands
 * write CurrentValue. CurrentValue rounds through Round, clamps to Min..Max, writes Option.Value
 * and raises a change only when the stored value actually moves.
 */
using System;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>
    /// One advanced option of the decoder being set up, held in the engine's option.
    /// </summary>
    public abstract class AdvancedOptionViewModelBase : ViewModelBase
    {
        protected AdvancedOptionViewModelBase(SerialOption option)
        {
            Option = option;
        }

        public SerialOption Option { get; }

        public string Name => Option.Name;

        /// <summary>
        /// The view model of an option, by the option's kind.
        /// </summary>
        public static AdvancedOptionViewModelBase Create(SerialOption option)
        {
            switch (option.Kind)
            {
                case SerialOptionKind.Bool: return new BoolAdvancedOptionViewModel(option);
                case SerialOptionKind.Integer: return new IntegerAdvancedOptionViewModel(option);
                case SerialOptionKind.Float: return new FloatAdvancedOptionViewModel(option);
                case SerialOptionKind.ShortEnum: return new ShortEnumAdvancedOptionViewModel(option);
                case SerialOptionKind.LongEnum: return new LongEnumAdvancedOptionViewModel(option);
                case SerialOptionKind.BaudRate: return new BaudRateAdvancedOptionViewModel(option);
                case SerialOptionKind.Time: return new AdvancedOptionItemViewModel(option);
                // Any kind not listed above gets a placeholder view model.
                default: return new PlaceholderAdvancedOptionViewModel(option);
            }
        }
    }

    /// <summary>
    /// A numeric option: its value kept within the option's limits.
    /// </summary>
    public abstract class NumericAdvancedOptionViewModelBase : AdvancedOptionViewModelBase
    {
        protected NumericAdvancedOptionViewModelBase(SerialOption option) : base(option)
        {
            // The range is built once here from the option's Min and Max.
            Range = new Range<EngineeringNumber>(Number(option.Min), Number(option.Max));
        }

        public Range<EngineeringNumber> Range { get; }

        public EngineeringNumber CurrentValue
        {
            get => Number(Option.Value);
            set
            {
                // A null value keeps the current value. Rounding comes before clamping, so an
                // integer option with Min 1 and Max 8 turns 9.6 into 10 and then holds it at 8.
                var held = Math.Max(Option.Min, Math.Min(Option.Max, Round(value?.Value ?? Option.Value)));
                // Setting a value that is already held writes nothing and raises no notice.
                if (held == Option.Value)
                    return;
                Option.Value = held;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Subclasses override this hook to round before the clamp; the base leaves values as they
        /// are.
        /// </summary>
        protected virtual double Round(double value) => value;

        /// <summary>
        /// Wraps a raw double as a unitless engineering number for binding.
        /// </summary>
        protected static EngineeringNumber Number(double value) => new EngineeringNumber(value, EngineeringUnit.Empty);
    }
}
