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
            AddSpectrum = new ActionCommand(grid.AddSpectrum, () => SpectrumEnabled);
        }

        /// <summary>
        /// The engine stand-in gives spectra in the bins and window function it is set to.
        /// </summary>
        public bool SpectrumEnabled => true;

        public ActionCommand AddGraph { get; }

        public ActionCommand AddSpectrum { get; }
    }
}
