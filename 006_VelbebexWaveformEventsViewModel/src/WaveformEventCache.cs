/*
 * Caches decoded waveform events for a table view. Update flattens the event buffers into
 * containers and rebuilds the column properties and column descriptors under a lock, then sorts
 * the display list outside the lock and swaps it in. The indexer, RowCount, GetPacket,
 * DisplayEvents and Columns read under the same lock, and the two list properties return copies.
 * Refresh re-sorts the stored containers while holding the lock. The lazy table builds its
 * headings at once and yields one export-mode row at a time.
 */
using Velbebex.Helpers.Extensions;
using Velbebex.Interfaces.Decoding;
using Velbebex.WaveformEvents.Model;
using Velbebex.WaveformEvents.Model.Config;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Velbebex.WaveformEvents.ViewModel
{
    public class WaveformEventCache<TWaveformEvent> where TWaveformEvent : IWaveformEvent
    {
        /// <summary>
        /// One lock guards all four lists. C# locks are reentrant, so the indexer can read Columns
        /// and GetLazyRows can call the indexer while the lock is already held.
        /// </summary>
        private readonly object _lock = new object();
        private readonly Func<DecodingTableSettings> _getDisplayConfig;
        private readonly Func<IEnumerable<Type>, DecodingTableSettings, IEnumerable<IWaveformEventProperty<TWaveformEvent>>> _getColumnPropertiesFunction;
        private readonly Func<IEnumerable<EventTableColumn>, MulticolumnSortOrder> _getDefaultSortOrderFunction;

        // List with all WaveformEventContainers
        private List<WaveformEventContainer<TWaveformEvent>> _packets = new List<WaveformEventContainer<TWaveformEvent>>();

        // List with WaveformEventProperty that corresponds to the columns shown on the UI
        private List<IWaveformEventProperty<TWaveformEvent>> _columnProperties = new List<IWaveformEventProperty<TWaveformEvent>>();

        // Columns shown on the UI
        private List<EventTableColumn> _columns = new List<EventTableColumn>(0);

        // List with all sorted WaveformEventContainer
        private List<WaveformEventContainer<TWaveformEvent>> _displayEvents = new List<WaveformEventContainer<TWaveformEvent>>();

        public WaveformEventCache(
            Func<DecodingTableSettings> getDisplayConfig,
            Func<IEnumerable<Type>, DecodingTableSettings, IEnumerable<IWaveformEventProperty<TWaveformEvent>>> getColumnPropertiesFunction,
            Func<IEnumerable<EventTableColumn>, MulticolumnSortOrder> getDefaultSortOrderFunction)
        {
            _getDisplayConfig = getDisplayConfig;
            _getColumnPropertiesFunction = getColumnPropertiesFunction;
            _getDefaultSortOrderFunction = getDefaultSortOrderFunction;
        }

        public List<WaveformEventContainer<TWaveformEvent>> DisplayEvents
        {
            get
            {
                lock (_lock)
                {
                    // A copy is returned so callers can enumerate it while Update or Refresh
                    // replaces the list.
                    return _displayEvents.ToList();
                }
            }
        }

        public WaveformEventContainer<TWaveformEvent> GetPacket(int rowIndex)
        {
            lock (_lock)
            {
                // Unlike the indexer, an out-of-range row index is not checked here, so the list's
                // ArgumentOutOfRangeException propagates.
                return _displayEvents[rowIndex];
            }
        }

        public int RowCount
        {
            get
            {
                lock (_lock)
                {
                    return _displayEvents.Count;
                }
            }
        }

        public List<EventTableColumn> Columns
        {
            get
            {
                lock (_lock)
                {
                    return _columns.ToList();
                }
            }
        }

        public string this[int rowIndex, int columnIndex, ToStringMode toStringMode = ToStringMode.Normal]
        {
            get
            {
                lock (_lock)
                {
                    // Only upper bounds are checked, and a negative index still throws. Columns
                    // builds a new list on each call. Update builds _columns from
                    // _columnProperties, so the two counts match and the lookup below stays in
                    // range.
                    if (columnIndex >= Columns.Count)
                        return null;

                    if (rowIndex >= _displayEvents.Count)
                        return null;

                    var displaySettings = _getDisplayConfig();

                    var columnProperty = _columnProperties[columnIndex];

                    var value = _displayEvents[rowIndex].ShowProperty(columnProperty, toStringMode, displaySettings.ByteDisplayType, displaySettings.StringLookUpTable);

                    // Normal mode shortens the text for on-screen cells, while Export and any
                    // other mode return the full value.
                    var r =  toStringMode == ToStringMode.Normal ? value.TruncateForDisplay() : value;
                    return r;
                }
            }
        }

        public void Refresh(CancellationToken cancellationToken)
        {
            lock (_lock)
            {
                // The whole sort runs inside the lock, so readers block until it finishes.
                _displayEvents = _packets.GetDisplayEvents(_getDisplayConfig(), _columnProperties,
                    _getDefaultSortOrderFunction(_columns), cancellationToken);
            }
        }

        public void Update(IList<BufferWaveformEvents<TWaveformEvent>> rawEvents, CancellationToken cancellationToken)
        {
            // Get unique types of events
            var uniqueTypes = rawEvents.WaveformEventTypes();
            List<WaveformEventContainer<TWaveformEvent>> originalPackets;
            DecodingTableSettings displayConfig;
            IEnumerable<IWaveformEventProperty<TWaveformEvent>> columnProperties;
            MulticolumnSortOrder defaultSortOrder;

            lock (_lock)
            {
                cancellationToken.ThrowIfCancellationRequested();

                // When the buffers yield no event types, the previous column properties are kept,
                // so the columns survive an empty update.
                if (uniqueTypes.Any())
                {
                    _columnProperties = _getColumnPropertiesFunction(uniqueTypes, _getDisplayConfig()).ToList();
                }
                columnProperties = _columnProperties.ToList();
                _columns = _columnProperties.Select(property => new EventTableColumn(property.Name, property.TypeName, property.PropertyType, property.ColumnIdentifier, property.IsStatistic, property.DefaultEnabled)).ToList();
                _packets = rawEvents.SelectMany(buffer => buffer.WaveformEvents).ToList();
                // A deep clone gives the unlocked sort a snapshot of the settings taken at the
                // same moment as the columns.
                displayConfig = _getDisplayConfig().DeepClone();
                defaultSortOrder = _getDefaultSortOrderFunction(_columns);
                // The sort below works on this copy and the snapshots above, so it does not touch
                // shared fields outside the lock.
                originalPackets = _packets.ToList();
            }

            // If cancellation happens after the first lock, the new columns and packets stay in
            // place while _displayEvents keeps the previous list until the next Refresh or Update.
            cancellationToken.ThrowIfCancellationRequested();

            var displayEvents = originalPackets.GetDisplayEvents(displayConfig, columnProperties, defaultSortOrder, cancellationToken);

            cancellationToken.ThrowIfCancellationRequested();

            // Between the two locks another Update or Refresh can run, and whichever call reaches
            // this assignment last sets the displayed list.
            lock (_lock)
            {
                _displayEvents = displayEvents;
            }
        }

        #region Lazy table version

        /// <summary>
        /// Headings are built as soon as this is called, but rows are produced only as the
        /// LazyTable enumerates them.
        /// </summary>
        public ILazyTable GetLazyTable()
        {
            var lazyHeadings = GetLazyHeadings();
            var lazyRows = GetLazyRows();
            return new LazyTable(lazyHeadings, lazyRows);
        }

        private IList<string> GetLazyHeadings()
        {
            var result = new List<string>();

            lock (_lock)
            {
                foreach (var column in _columnProperties)
                {
                    // For example, Name "Time" with Unit "s" gives "Time [s]", and a blank or
                    // whitespace unit gives just "Time".
                    var unit = string.IsNullOrWhiteSpace(column.Unit) ? "" : $@" [{column.Unit}]";
                    var heading = $"{column.Name}{unit}";
                    result.Add(heading);
                }
            }
            return result;
        }

        private IEnumerable<IList<string>> GetLazyRows()
        {
            // RowCount is read once, when enumeration starts. If an Update later shrinks the list,
            // the indexer returns null for rows past its new end.
            foreach (var i in Enumerable.Range(0, RowCount))
            {
                var row = new List<string>();
                // The lock is held per row, not for the whole export, so updates can slip in
                // between rows.
                lock (_lock)
                {
                    foreach (var j in Enumerable.Range(0, _columnProperties.Count))
                    {
                        row.Add(this[i, j, ToStringMode.Export]);
                    }
                }
                yield return row;
            }
        }

        #endregion
    }
}
