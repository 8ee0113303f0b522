using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Viewports.UtilityViewports
{
    /// <summary>
    /// The grid of utility viewports of the main window.
    /// </summary>
    public class UtilityViewportGridViewModel : ViewModelBase
    {
    }
}
