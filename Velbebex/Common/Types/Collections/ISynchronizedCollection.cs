using System.Collections.Generic;
using System.Collections.Specialized;

namespace Velbebex.Common.Types.Collections
{
    /// <summary>
    /// A list of view models that tells its changes, on the main thread, to the views showing it.
    /// </summary>
    public interface ISynchronizedCollection<T> : IList<T>, INotifyCollectionChanged
    {
    }
}
