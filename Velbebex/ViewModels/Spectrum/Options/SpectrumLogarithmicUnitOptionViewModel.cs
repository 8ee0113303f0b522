/*
 * Holds the chosen unit of a logarithmic y axis, taken by name from the enum's names, and two
 * reference values, each clamped to its own range. The reference commands and the
 * IsCustomValueEnabled flag depend both on the chosen unit and on IsEnabled, which the axis config
 * sets. A change to either one therefore raises that flag again.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Spectrum.Options
{
    /// <summary>
    /// The unit of a logarithmic y axis, chosen from <see cref="SpectrumLogarithmicUnit"/>, and
    /// the reference values of dBm (the load) and of the arbitrary dB. A reference value can be
    /// changed only while its unit is chosen and the option is enabled.
    /// </summary>
    public class SpectrumLogarithmicUnitOptionViewModel : SpectrumOptionViewModelBase
    {
        /// <summary>
        /// Starts at DbV, which takes no reference value, so IsCustomValueEnabled starts false.
        /// </summary>
        private SpectrumLogarithmicUnit scaleUnit = SpectrumLogarithmicUnit.DbV;
        /// <summary>
        /// Both defaults lie inside their ranges: 1 is within 0.001 to 1000, and 50 is within 1 to
        /// 1000000.
        /// </summary>
        private EngineeringNumber arbitraryDbValue = new EngineeringNumber(1, EngineeringUnit.Empty);
        private EngineeringNumber dbmValue = new EngineeringNumber(50, EngineeringUnit.Empty);

        public SpectrumLogarithmicUnitOptionViewModel()
        {
            // All four commands share IsCustomValueEnabled, which is true while the option is
            // enabled and either dBm or the arbitrary dB is chosen. Each command passes +1 or -1
            // to its range's Step and stores the result through the setter, which clamps it again.
            IncreaseArbitraryDb = new ActionCommand(() => ArbitraryDbValue = ArbitraryDbRange.Step(arbitraryDbValue, 1), () => IsCustomValueEnabled);
            DecreaseArbitraryDb = new ActionCommand(() => ArbitraryDbValue = ArbitraryDbRange.Step(arbitraryDbValue, -1), () => IsCustomValueEnabled);
            IncreaseDbm = new ActionCommand(() => DbmValue = DbmRange.Step(dbmValue, 1), () => IsCustomValueEnabled);
            DecreaseDbm = new ActionCommand(() => DbmValue = DbmRange.Step(dbmValue, -1), () => IsCustomValueEnabled);
        }

        public ObservableCollection<string> ScaleUnitsCollection { get; } = EnumChoice.Names<SpectrumLogarithmicUnit>();

        public SpectrumLogarithmicUnit ScaleUnit => scaleUnit;

        public string CurrentScaleUnit
        {
            get => scaleUnit.ToString();
            set
            {
                // EnumChoice.Parse returns the current unit for null or for a name that is not
                // exactly one of the enum's, such as "dbm", because Enum.IsDefined compares
                // case-sensitively. SetProperty then sees no change and nothing below is raised.
                if (!SetProperty(ref scaleUnit, EnumChoice.Parse(value, scaleUnit)))
                    return;
                // The typed unit and the three flags derived from it are raised only after a real
                // change.
                RaisePropertyChanged(nameof(ScaleUnit));
                RaisePropertyChanged(nameof(IsArbitraryDbSelected));
                RaisePropertyChanged(nameof(IsDbmSelected));
                RaisePropertyChanged(nameof(IsCustomValueEnabled));
            }
        }

        public bool IsArbitraryDbSelected => scaleUnit == SpectrumLogarithmicUnit.ArbitraryDb;

        public bool IsDbmSelected => scaleUnit == SpectrumLogarithmicUnit.Dbm;

        public bool IsCustomValueEnabled => IsEnabled && (IsArbitraryDbSelected || IsDbmSelected);

        public Range<EngineeringNumber> ArbitraryDbRange { get; } =
            new Range<EngineeringNumber>(new EngineeringNumber(0.001, EngineeringUnit.Empty), new EngineeringNumber(1000, EngineeringUnit.Empty));

        public Range<EngineeringNumber> DbmRange { get; } =
            new Range<EngineeringNumber>(new EngineeringNumber(1, EngineeringUnit.Empty), new EngineeringNumber(1000000, EngineeringUnit.Empty));

        public EngineeringNumber ArbitraryDbValue
        {
            get => arbitraryDbValue;
            // Any value, whether from the commands or a binding, is clamped into the range before
            // it is stored; for example, 5000 stores 1000.
            set => SetProperty(ref arbitraryDbValue, ArbitraryDbRange.Clamp(value.Value));
        }

        public EngineeringNumber DbmValue
        {
            get => dbmValue;
            set => SetProperty(ref dbmValue, DbmRange.Clamp(value.Value));
        }

        public ICommand IncreaseArbitraryDb { get; }

        public ICommand DecreaseArbitraryDb { get; }

        public ICommand IncreaseDbm { get; }

        public ICommand DecreaseDbm { get; }

        /// <summary>
        /// IsCustomValueEnabled reads IsEnabled, so the base class's hook raises it again whenever
        /// the axis config switches the option.
        /// </summary>
        protected override void OnEnabledChanged()
        {
            RaisePropertyChanged(nameof(IsCustomValueEnabled));
        }
    }
}
