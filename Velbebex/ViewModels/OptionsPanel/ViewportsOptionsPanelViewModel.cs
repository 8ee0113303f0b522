/*
 * Builds the Viewports panel's eight child view models from one MainViewportGridViewModel and
 * three name lists, and owns them until Dispose. Four children take only the grid. The layout
 * child takes the grid and the channel count. The channel, decoder and digital toggle children
 * each take one name list. The decoder and digital sections show only when their toggle view
 * models hold at least one item.
 */
using System.Collections.Generic;
using System.Linq;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Viewports.MainViewportGrid;
using Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel;
using Velbebex.ViewModels.Viewports.ViewsOptionsPanel;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The Viewports options: adding and laying out scope views, choosing and naming one, the
    /// channels, serial decoders and digital channels it shows, and arranging the grid.
    /// </summary>
    public class ViewportsOptionsPanelViewModel : ViewModelBase
    {
        /// <summary>
        /// channels is a read-only list because its Count is needed here; decoders and
        /// digitalChannels are only passed on.
        /// </summary>
        public ViewportsOptionsPanelViewModel(MainViewportGridViewModel grid, IReadOnlyList<string> channels,
            IEnumerable<string> decoders, IEnumerable<string> digitalChannels)
        {
            AddViewportViewModel = new AddViewsViewModel(grid);
            LayoutViewsViewModel = new LayoutViewsViewModel(grid, channels.Count);
            ManageGraphViewModel = new ManageGraphViewModel(grid);
            ViewportNameViewModel = new ViewNameViewModel(grid);
            ViewportChannelToggleViewModel = new ViewChannelToggleViewModel(channels);
            SerialDecodingToggleViewModel = new SerialDecodingToggleViewModel(decoders);
            DigitalToggleViewModel = new DigitalToggleViewModel(digitalChannels);
            AxisLayoutViewModel = new AxisLayoutViewModel(grid);
        }

        public AddViewsViewModel AddViewportViewModel { get; }

        public LayoutViewsViewModel LayoutViewsViewModel { get; }

        public ManageGraphViewModel ManageGraphViewModel { get; }

        public ViewNameViewModel ViewportNameViewModel { get; }

        public ViewChannelToggleViewModel ViewportChannelToggleViewModel { get; }

        public SerialDecodingToggleViewModel SerialDecodingToggleViewModel { get; }

        public DigitalToggleViewModel DigitalToggleViewModel { get; }

        public AxisLayoutViewModel AxisLayoutViewModel { get; }

        /// <summary>
        /// Evaluated with Any on each read. This class raises no change notification for these two
        /// flags, so the view sees a new value only when it reads them again.
        /// </summary>
        public bool DecoderToggleIsVisible => SerialDecodingToggleViewModel.ChannelToggleItems.Any();

        public bool DigitalToggleIsVisible => DigitalToggleViewModel.ChannelToggleItems.Any();

        /// <summary>
        /// Disposes every child built in the constructor. The grid and the name lists came from the
        /// caller and are not disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                AddViewportViewModel.Dispose();
                LayoutViewsViewModel.Dispose();
                ManageGraphViewModel.Dispose();
                ViewportNameViewModel.Dispose();
                ViewportChannelToggleViewModel.Dispose();
                SerialDecodingToggleViewModel.Dispose();
                DigitalToggleViewModel.Dispose();
                AxisLayoutViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
