/*
 * Keeps a list of favourite tools for the toolbar by handing FilteredFavouritesList and the given
 * items to FavouritesFilter.Keep. It holds the IDisposable that Keep returns until Dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MoreTools;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The toolbar of favourite tools: a button for each tool that is a favourite.
    /// </summary>
    public class FavouritesToolbarTrayViewModel : ViewModelBase
    {
        private readonly IDisposable filter;

        public FavouritesToolbarTrayViewModel(IReadOnlyList<MoreToolsViewModelBase> toolbarItems)
        {
            // The collection's initializer runs before the constructor body, so Keep receives the
            // same instance the view binds to.
            filter = FavouritesFilter.Keep(toolbarItems, FilteredFavouritesList);
        }

        public ObservableCollection<MoreToolsViewModelBase> FilteredFavouritesList { get; } = new ObservableCollection<MoreToolsViewModelBase>();

        protected override void Dispose(bool disposing)
        {
            // Only the handle from Keep is disposed. The tool view models are not disposed here.
            if (disposing)
                filter.Dispose();
            base.Dispose(disposing);
        }
    }
}
