/*
 * Keeps an engine's capacity in one shared VehicleDetailsCapacity, stored in litres and clamped to
 * 0 to 20. Two view models show that capacity, one in litres and one in cubic inches. Both write
 * the same Litres value and raise their own property when it changes, so an edit in either field
 * shows in the other. The cubic inch view converts with CubicInchesPerLitre and rounds to whole
 * inches.
 */
using System;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.VehicleDetails.Properties
{
    /// <summary>
    /// The engine's capacity, held in litres; the litres and cubic inches fields both show it and
    /// both set it.
    /// </summary>
    public class VehicleDetailsCapacity : ViewModelBase
    {
        public const double CubicInchesPerLitre = 61.0237;
        private double _litres;

        public double Litres
        {
            get => _litres;
            // Clamping here covers every writer, including the steppers of both views, so none
            // needs its own bound check. For example, 25 becomes 20 and -0.3 becomes 0.
            set => SetProperty(ref _litres, Math.Max(0, Math.Min(MaxLitres, value)));
        }

        public const double MaxLitres = 20;
    }

    /// <summary>
    /// The capacity in litres, stepped by a tenth of a litre.
    /// </summary>
    public class VehicleDetailsCapacityLitresViewModel : ViewModelBase
    {
        private readonly VehicleDetailsCapacity _capacity;

        public VehicleDetailsCapacityLitresViewModel(VehicleDetailsCapacity capacity)
        {
            _capacity = capacity;
            Range = new Range<EngineeringNumber>(Number(0), Number(VehicleDetailsCapacity.MaxLitres));
            // Multiplying by ten snaps the value to tenths before stepping. 2.34 up gives
            // round(23.4 + 1) / 10 = 2.4, and down gives round(22.4) / 10 = 2.2.
            NextValue = new ActionCommand(() => _capacity.Litres = Math.Round(_capacity.Litres * 10 + 1) / 10);
            PreviousValue = new ActionCommand(() => _capacity.Litres = Math.Round(_capacity.Litres * 10 - 1) / 10);
            // The subscription is passed to ShouldDispose. Its callback raises Litres, so changes
            // made through the cubic inch view also refresh this field.
            ShouldDispose(_capacity.AttachMethodUp(() => _capacity.Litres, _ => RaisePropertyChanged(nameof(Litres))));
        }

        public Range<EngineeringNumber> Range { get; }

        public EngineeringNumber Litres
        {
            get => Number(_capacity.Litres);
            // A null entry keeps the current litres.
            set => _capacity.Litres = value?.Value ?? _capacity.Litres;
        }

        public ICommand NextValue { get; }

        public ICommand PreviousValue { get; }

        private static EngineeringNumber Number(double value) => new EngineeringNumber(value, EngineeringUnit.Empty);
    }

    /// <summary>
    /// The capacity in cubic inches, stepped by a whole cubic inch.
    /// </summary>
    public class VehicleDetailsCapacityCubicInchesViewModel : ViewModelBase
    {
        private readonly VehicleDetailsCapacity _capacity;

        public VehicleDetailsCapacityCubicInchesViewModel(VehicleDetailsCapacity capacity)
        {
            _capacity = capacity;
            // The upper bound is 20 × 61.0237 = 1220.474, rounded to 1220.
            Range = new Range<EngineeringNumber>(Number(0), Number(Math.Round(VehicleDetailsCapacity.MaxLitres * VehicleDetailsCapacity.CubicInchesPerLitre)));
            NextValue = new ActionCommand(() => Step(1));
            PreviousValue = new ActionCommand(() => Step(-1));
            ShouldDispose(_capacity.AttachMethodUp(() => _capacity.Litres, _ => RaisePropertyChanged(nameof(CubicInches))));
        }

        public Range<EngineeringNumber> Range { get; }

        public EngineeringNumber CubicInches
        {
            // The display is rounded, so 2.0 litres shows 122 (122.0474), and a small litre change
            // may not alter the shown value.
            get => Number(Math.Round(_capacity.Litres * VehicleDetailsCapacity.CubicInchesPerLitre));
            // The setter converts back without rounding, so entering 122 stores 122 / 61.0237 ≈
            // 1.99922 litres, not 2.0.
            set => _capacity.Litres = (value?.Value ?? CubicInches.Value) / VehicleDetailsCapacity.CubicInchesPerLitre;
        }

        public ICommand NextValue { get; }

        public ICommand PreviousValue { get; }

        private void Step(int by)
        {
            // Each step starts from the rounded display, so it moves exactly one shown inch. 122
            // up stores 123 / 61.0237 ≈ 2.0156 litres and shows 123. At 1220, up gives about
            // 20.009 litres, which Litres clamps to 20, so the display stays at 1220.
            CubicInches = Number(CubicInches.Value + by);
        }

        private static EngineeringNumber Number(double value) => new EngineeringNumber(value, EngineeringUnit.Empty);
    }
}
