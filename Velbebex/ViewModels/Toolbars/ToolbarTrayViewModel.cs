using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The toolbar tray across the top of the main window: its toolbars, in order.
    /// </summary>
    public class ToolbarTrayViewModel : ViewModelBase
    {
        public ToolbarTrayViewModel(params ViewModelBase[] toolbars)
        {
            Toolbars = new ObservableCollection<ViewModelBase>(toolbars);
        }

        public ObservableCollection<ViewModelBase> Toolbars { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var toolbar in Toolbars)
                    toolbar.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
