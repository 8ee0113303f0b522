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
            Model.Changed += OnModelChanged;
        }

        protected TimebaseModel Model { get; }

        private void OnModelChanged()
        {
            Invalidate();
            this.RaiseCommandsCanExecuteChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Model.Changed -= OnModelChanged;
            base.Dispose(disposing);
        }
    }
}
