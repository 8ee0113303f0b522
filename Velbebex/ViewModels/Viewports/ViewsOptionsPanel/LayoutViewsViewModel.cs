using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.Viewports.ViewsOptionsPanel
{
    /// <summary>
    /// The Layout section of the Viewports options: one scope view per channel.
    /// </summary>
    public class LayoutViewsViewModel : ViewModelBase
    {
        public LayoutViewsViewModel(MainViewportGridViewModel grid, int channelCount)
        {
            OnePerViewport = new ActionCommand(() => grid.OnePerViewport(channelCount));
        }

        public ActionCommand OnePerViewport { get; }
    }
}
