using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Viewports
{
    /// <summary>
    /// A divider of a viewport grid: the boundary before column or row Index, as a ratio of the
    /// grid's width (horizontal) or height (vertical), kept between its neighbours' ratios.
    /// </summary>
    public class ViewportGridSplitterViewModel : ViewModelBase
    {
        private double _axisRatioValue;
        private double _lowerValue;
        private double _upperValue = 1.0;
        private bool _canDrag = true;

        public ViewportGridSplitterViewModel(int index, bool isHorizontal, double axisRatioValue)
        {
            Index = index;
            IsHorizontal = isHorizontal;
            _axisRatioValue = axisRatioValue;
            UserSetRatioManually = new ActionCommand(() => IsSetManually = true);
        }

        public int Index { get; }

        public bool IsHorizontal { get; }

        /// <summary>
        /// Set once the user has dragged the divider; the grid then no longer moves it by itself.
        /// </summary>
        public bool IsSetManually { get; private set; }

        public double AxisRatioValue
        {
            get => _axisRatioValue;
            set => SetProperty(ref _axisRatioValue, value);
        }

        public double LowerValue
        {
            get => _lowerValue;
            set => SetProperty(ref _lowerValue, value);
        }

        public double UpperValue
        {
            get => _upperValue;
            set => SetProperty(ref _upperValue, value);
        }

        public bool CanDrag
        {
            get => _canDrag;
            set => SetProperty(ref _canDrag, value);
        }

        public ActionCommand UserSetRatioManually { get; }
    }
}
