using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reactive.Concurrency;
using Velbebex.Common.Types.Collections;

namespace Velbebex.MVVM.Base
{
    public static class SynchronizedCollectionExtensions
    {
        /// <summary>
        /// A copy of the collection that takes each later change of it on the scheduler, so a
        /// view bound to the copy is only told of changes on the scheduler's thread.
        /// </summary>
        public static ISynchronizedCollection<T> CreateSynchronizedCollection<T>(this ObservableCollection<T> source, IScheduler scheduler, string name)
        {
            var copy = new SynchronizedCollection<T>(source);
            source.CollectionChanged += (sender, e) => scheduler.Schedule(() => Apply(copy, e));
            return copy;
        }

        private static void Apply<T>(SynchronizedCollection<T> copy, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (var i = 0; i < e.NewItems.Count; i++)
                        copy.Insert(e.NewStartingIndex + i, (T)e.NewItems[i]);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (var i = 0; i < e.OldItems.Count; i++)
                        copy.RemoveAt(e.OldStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    copy[e.NewStartingIndex] = (T)e.NewItems[0];
                    break;
                case NotifyCollectionChangedAction.Move:
                    copy.Move(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // An observable collection resets only when it is cleared.
                    copy.Clear();
                    break;
            }
        }
    }
}
