using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Timebase
{
    /// <summary>
    /// A view model of the timebase: it tells every change of the timebase to the view.
    /// </summary>
    public abstract class TimebaseViewModelBase : ViewModelBase
    {
        protected TimebaseViewModelBase(TimebaseModel model)
        {
            Model = model;
            Model.Changed += Invalidate;
        }

        protected TimebaseModel Model { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Model.Changed -= Invalidate;
            base.Dispose(disposing);
        }
    }
}
