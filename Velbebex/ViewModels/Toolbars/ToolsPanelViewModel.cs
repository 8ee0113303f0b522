/*
 * Backs the tools panel. It passes FilteredFavouritesList and the given items to
 * FavouritesFilter.Keep and holds the returned handle, and it exposes the More Tools tile's view
 * model it was given.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MoreTools;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The tools panel of the properties sheet: a tile for each favourite tool, and the tile that
    /// opens More Tools.
    /// </summary>
    public class ToolsPanelViewModel : ViewModelBase
    {
        private readonly IDisposable filter;

        public ToolsPanelViewModel(IReadOnlyList<MoreToolsViewModelBase> panelItems, MoreToolsToolsPanelViewModel moreToolsToolsPanelViewModel)
        {
            MoreToolsToolsPanelViewModel = moreToolsToolsPanelViewModel;
            // The list's initializer runs before this body, so Keep gets the same instance the
            // view binds to.
            filter = FavouritesFilter.Keep(panelItems, FilteredFavouritesList);
        }

        public ObservableCollection<MoreToolsViewModelBase> FilteredFavouritesList { get; } = new ObservableCollection<MoreToolsViewModelBase>();

        public MoreToolsToolsPanelViewModel MoreToolsToolsPanelViewModel { get; }

        /// <summary>
        /// Only the filter handle is disposed. The More Tools tile view model passed in is not
        /// disposed here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                filter.Dispose();
            base.Dispose(disposing);
        }
    }
}
