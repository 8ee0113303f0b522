/*
 * Hands out the table backend for a Guid, creating one when none exists.
 */
using System;

namespace Velbebex.Interfaces.Table
{
    public interface ITableBackendStore
    {
        ITableBackend GetOrCreateTableBackend(Guid id);
    }
}
