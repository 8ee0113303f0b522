using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Velbebex.Common.Types.Collections
{
    /// <summary>
    /// A list of view models that tells its changes; the view models change it on the main thread.
    /// </summary>
    public class SynchronizedCollection<T> : ObservableCollection<T>, ISynchronizedCollection<T>
    {
        public SynchronizedCollection()
        {
        }

        public SynchronizedCollection(IEnumerable<T> items)
            : base(items)
        {
        }
    }
}
