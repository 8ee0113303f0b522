using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.Viewports.ViewsOptionsPanel
{
    /// <summary>
    /// Arranging the scope views: lay them out again in the grid, or put every splitter back at
    /// even spacing.
    /// </summary>
    public class AxisLayoutViewModel : ViewModelBase
    {
        public AxisLayoutViewModel(MainViewportGridViewModel grid)
        {
            AutoArrange = new ActionCommand(grid.Arrange);
            Reset = new ActionCommand(grid.ResetSplitters);
        }

        public ActionCommand AutoArrange { get; }

        public ActionCommand Reset { get; }
    }
}
