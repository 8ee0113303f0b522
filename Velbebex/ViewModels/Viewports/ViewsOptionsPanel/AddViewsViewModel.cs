using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.Viewports.ViewsOptionsPanel
{
    /// <summary>
    /// The Add section of the Viewports options: a scope view, or a spectrum view where the
    /// engine gives one.
    /// </summary>
    public class AddViewsViewModel : ViewModelBase
    {
        public AddViewsViewModel(MainViewportGridViewModel grid)
        {
            AddGraph = new ActionCommand(grid.AddGraph);
            AddSpectrum = new ActionCommand(grid.AddGraph, () => SpectrumEnabled);
        }

        /// <summary>
        /// The engine stand-in captures no spectrum, so no spectrum view can be added.
        /// </summary>
        public bool SpectrumEnabled => false;

        public ActionCommand AddGraph { get; }

        public ActionCommand AddSpectrum { get; }
    }
}
