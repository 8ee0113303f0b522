/*
 * Fills the favourites collection with the tools already marked as favourite, then watches each
 * tool's IsFavourite so that its view model is added or removed as the flag changes, keeping the
 * order of the full list. Disposing the returned value ends every subscription.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Velbebex.ViewModels.MoreTools
{
    /// <summary>
    /// Keeps a list of the favourite tools' view models in step with the tools, in the order the
    /// tools are given.
    /// </summary>
    internal static class FavouritesFilter
    {
        public static IDisposable Keep<T>(IReadOnlyList<T> all, ObservableCollection<T> favourites)
            where T : MoreToolsViewModelBase
        {
            var subscriptions = new CompositeDisposable();
            foreach (var item in all)
            {
                if (item.IsFavourite)
                    favourites.Add(item);
                var current = item;
                subscriptions.Add(item.Tool.WhenPropertyChanged
                    .Where(name => name == nameof(MoreTool.IsFavourite))
                    .Subscribe(_ => Update(all, favourites, current)));
            }
            return subscriptions;
        }

        private static void Update<T>(IReadOnlyList<T> all, ObservableCollection<T> favourites, T item)
            where T : MoreToolsViewModelBase
        {
            if (!item.IsFavourite)
            {
                favourites.Remove(item);
                return;
            }
            // An item that is already present is not inserted a second time.
            if (favourites.Contains(item))
                return;
            // The insert index is the number of favourites that come before the item in the full
            // list. For A,B,C,D with A and C favourite, B goes in at index 1.
            var position = all.TakeWhile(other => !ReferenceEquals(other, item)).Count(favourites.Contains);
            favourites.Insert(position, item);
        }
    }
}
