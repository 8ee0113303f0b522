using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.DockedPanel
{
    /// <summary>
    /// The panel docked under the viewports: it shows one view model at a time, or none.
    /// </summary>
    public class DockedPanelViewModel : ViewModelBase
    {
        private ViewModelBase currentOption;

        public ViewModelBase CurrentOption
        {
            get => currentOption;
            set => SetProperty(ref currentOption, value);
        }
    }
}
