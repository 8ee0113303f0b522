using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Viewports.UtilityViewports
{
    /// <summary>
    /// Content of a utility viewport that asks the grid to change its height by a ratio.
    /// </summary>
    public abstract class UtilityViewportViewModelBase : ViewModelBase
    {
        private double _requestedRatio = 1.0;

        protected UtilityViewportViewModelBase()
        {
            RatioChangeRequest = new ActionCommand<double>(ratio => RequestedRatio = ratio, ratio => ratio > 0 && !double.IsInfinity(ratio));
        }

        public ActionCommand<double> RatioChangeRequest { get; }

        /// <summary>
        /// The last height ratio asked for; the grid applies it to the member.
        /// </summary>
        public double RequestedRatio
        {
            get => _requestedRatio;
            private set => SetProperty(ref _requestedRatio, value);
        }
    }
}
