/*
 * Keeps two optional positions on one axis, each clamped into Range when set, and derives Diff,
 * IsActive and AreBothActive from them. Every placement change goes through OnPlacementChanged,
 * which announces the derived values again and drops the lock once a ruler is missing. So the lock
 * holds only while both are placed, and LockCommand can run only then.
 */
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>
    /// A pair of rulers on one axis: each is placed or not (null), the difference is the second
    /// less the first. While locked, moving the first moves the second by as much.
    /// </summary>
    public class SingleRulerMeasurementViewModel : ViewModelBase
    {
        private EngineeringNumber first;
        private EngineeringNumber second;
        private bool isLocked;

        public SingleRulerMeasurementViewModel(Color color, Range<EngineeringNumber> range, int significantFigures)
        {
            Color = color;
            Range = range;
            SignificantFigures = significantFigures;
            LockCommand = new ActionCommand(() => IsLocked = !isLocked, () => AreBothActive);
        }

        public Color Color { get; }

        public Range<EngineeringNumber> Range { get; }

        public int SignificantFigures { get; }

        public ICommand LockCommand { get; }

        public EngineeringNumber First
        {
            get => first;
            set
            {
                var placed = value == null ? null : Range.Clamp(value.Value);
                // While locked, the second ruler shifts by the first's move, clamped. With first 2
                // and second 5, setting first to 3 gives second 6, or the range's top if that is
                // lower. Nothing shifts when the first is being placed or removed.
                if (isLocked && first != null && placed != null)
                    SetSecond(Range.Clamp(second.Value + placed.Value - first.Value));
                if (SetProperty(ref first, placed))
                    OnPlacementChanged();
            }
        }

        public EngineeringNumber Second
        {
            get => second;
            set
            {
                // Placing, moving or removing the second never moves the first.
                if (SetSecond(value == null ? null : Range.Clamp(value.Value)))
                    OnPlacementChanged();
            }
        }

        public EngineeringNumber Diff => AreBothActive ? new EngineeringNumber(second.Value - first.Value, Range.Min.Unit) : null;

        public bool IsActive => first != null || second != null;

        public bool AreBothActive => first != null && second != null;

        public bool IsLocked
        {
            get => isLocked;
            private set => SetProperty(ref isLocked, value);
        }

        /// <summary>
        /// Removes both rulers and the lock.
        /// </summary>
        public void Reset()
        {
            // The lock is cleared here directly, since OnPlacementChanged runs only when a ruler
            // actually changes.
            IsLocked = false;
            First = null;
            Second = null;
        }

        private bool SetSecond(EngineeringNumber value)
        {
            // Raises the change under Second's name. The First setter also calls this, passing an
            // already clamped value, to shift the second ruler.
            return SetProperty(ref second, value, nameof(Second));
        }

        private void OnPlacementChanged()
        {
            if (!AreBothActive)
                IsLocked = false;
            RaisePropertyChanged(nameof(Diff));
            RaisePropertyChanged(nameof(IsActive));
            RaisePropertyChanged(nameof(AreBothActive));
        }
    }
}
