using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs.Printing
{
    /// <summary>
    /// One printed page: its image and its size.
    /// </summary>
    public class PrintOutViewModel : ViewModelBase
    {
        public PrintOutViewModel(IImage graph, SizeF pageBounds)
        {
            Graph = graph;
            PageBounds = pageBounds;
        }

        public IImage Graph { get; }

        public SizeF PageBounds { get; }
    }
}
