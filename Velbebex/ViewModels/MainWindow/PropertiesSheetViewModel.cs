using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Toolbars;

namespace Velbebex.ViewModels.MainWindow
{
    /// <summary>
    /// The properties sheet down the left of the main window, which holds the tools panel.
    /// </summary>
    public class PropertiesSheetViewModel : ViewModelBase
    {
        public PropertiesSheetViewModel(ToolsPanelViewModel toolsPanelViewModel)
        {
            ToolsPanelViewModel = toolsPanelViewModel;
        }

        public ToolsPanelViewModel ToolsPanelViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                ToolsPanelViewModel.Dispose();
            base.Dispose(disposing);
        }
    }
}
