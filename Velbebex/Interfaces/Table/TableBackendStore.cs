/*
 * Hands out one backend per table id; the derived class makes it on the first request for that id,
 * and later requests reuse it.
 */
using System;
using System.Collections.Concurrent;

namespace Velbebex.Interfaces.Table
{
    /// <summary>
    /// Keeps one backend per table id.
    /// </summary>
    public abstract class TableBackendStore<T> : ITableBackendStore where T : ITableBackend
    {
        private readonly ConcurrentDictionary<Guid, T> backends = new ConcurrentDictionary<Guid, T>();

        /// <summary>
        /// When threads race on a new id, each may run the factory, but only one result is stored.
        /// </summary>
        public ITableBackend GetOrCreateTableBackend(Guid id) => backends.GetOrAdd(id, CreateTableBackend);

        protected abstract T CreateTableBackend(Guid id);
    }
}
