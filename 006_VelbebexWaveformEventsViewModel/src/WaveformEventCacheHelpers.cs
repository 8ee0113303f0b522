/*
 * Helpers for a waveform event table: merging event types across buffers, formatting a property
 * value through an optional lookup table, building a row filter from column filter text, and
 * sorting event containers. Sorting support has two parts. One is a single pass that reports
 * whether an array is already ascending, descending, constant or unordered. The other splits an
 * array into per-thread chunks, quick-sorts them in parallel and merges them by repeatedly taking
 * the smallest head element. The cancellation token is checked between stages, so a long sort
 * stops by throwing OperationCanceledException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Velbebex.WaveformEvents.Model;
using Velbebex.WaveformEvents.Model.Config;

namespace Velbebex.WaveformEvents.ViewModel
{
    public static class WaveformEventCacheHelpers
    {
        /// <summary>
        /// Folds every buffer's WaveformEventTypes into one new set, so a type held by several
        /// buffers appears once; an empty sequence yields an empty set.
        /// </summary>
        public static HashSet<Type> WaveformEventTypes<TWaveformEvent>(
            this IEnumerable<BufferWaveformEvents<TWaveformEvent>> events) where TWaveformEvent : IWaveformEvent
        {
            return events.Aggregate(new HashSet<Type>(), (h, e) =>
            {
                h.UnionWith(e.WaveformEventTypes);
                return h;
            });
        }

        public static string TruncateForDisplay(this string str)
        {
            // Only strings longer than 500 characters are cut, keeping the first 500 plus "...",
            // so a 600-character string returns 503 characters; a null string throws
            // NullReferenceException on Length.
            if (str.Length > 500)
            {
                return str.Substring(0, 500) + "...";
            }

            return str;
        }

        /// <summary>
        /// Without a lookup table the requested mode is used directly. With one, a lookup match
        /// replaces the value whatever mode was requested, and the requested mode is only used when
        /// the table returns null.
        /// </summary>
        public static string ShowProperty<TWaveformEvent>(
            this WaveformEventContainer<TWaveformEvent> waveformEventContainer, IWaveformEventProperty<TWaveformEvent> prop,
                                                         ToStringMode toStringMode,
                                                         ByteDisplayType byteDisplayType,
                                                         StringLookUpTable lut)
                                                         where TWaveformEvent : IWaveformEvent
        {
            if (lut is null)
            {
                return prop.Show(toStringMode, byteDisplayType, waveformEventContainer);
            }

            // The lookup always receives the default-mode rendering, so one table key matches
            // regardless of the requested mode.
            var str = prop.Show(toStringMode: ToStringMode.Default, byteDisplayType: byteDisplayType, waveformEventContainer: waveformEventContainer);

            // Tick and cross symbols are turned into their binary-string form before lookup, so
            // table entries can be written against that form.
            var str2 = TickAndCross.IsTickOrCross(str) ? TickAndCross.ToBinaryString(str) : str;
            var str3 = lut.Convert(prop.Name, str2);
            if (str3 is null)
            {
                // In default mode the string already computed is reused instead of rendering the
                // property a second time.
                if (toStringMode == ToStringMode.Default)
                {
                    return str;
                }
                else
                {
                    return prop.Show(toStringMode: toStringMode, byteDisplayType: byteDisplayType, waveformEventContainer: waveformEventContainer);
                }
            }
            else
            {
                return str3;
            }
        }

        /// <summary>
        /// Tests for a substring while ignoring case and spaces, so "Ab Cd" contains "bc". A lone
        /// tick or cross is first mapped to "1" or "0", so filter text of 1 or 0 matches those
        /// symbols.
        /// </summary>
        private static bool Contains(this string data, string textToSearchFor)
        {
            if (data == TickAndCross.Tick)
            {
                data = "1";
            }

            if (data == TickAndCross.Cross)
            {
                data = "0";
            }

            var dataReplaced = data.Replace(" ", "").ToLower();
            var textReplaced = textToSearchFor.Replace(" ", "").ToLower();

            var result = dataReplaced.Contains(textReplaced);

            return result;
        }


        /// <summary>
        /// Returns a predicate that is true only when every non-empty column filter is found in
        /// that row's displayed value. Properties are found by matching Name to the column's
        /// DisplayName and cached in a dictionary the closure captures, keyed by container runtime
        /// type and column name, so later rows skip the search.
        /// </summary>
        private static Func<WaveformEventContainer<TWaveformEvent>, bool> GetFilterFunction<TWaveformEvent>(DecodingTableSettings settings, IEnumerable<IWaveformEventProperty<TWaveformEvent>> properties) where TWaveformEvent : IWaveformEvent
        {
            var dictionary = new Dictionary<Tuple<Type, string>, IWaveformEventProperty<TWaveformEvent>>();

            // ToDictionary throws if the same column appears twice in Filters; null or empty
            // filter text is dropped so it never excludes a row, and with nothing left All returns
            // true for every row.
            var filtersWithContent = settings.Filters.ToDictionary(keySelector: x => x.Item1, elementSelector: x => x.Item2).Where(x => !string.IsNullOrEmpty(x.Value)).ToArray();

            bool Filter(WaveformEventContainer<TWaveformEvent> x)
            {
                bool Interior(KeyValuePair<EventTableColumn, string> y)
                {
                    var key = Tuple.Create(x.GetType(), y.Key.DisplayName);
                    IWaveformEventProperty<TWaveformEvent> dictionaryValue;
                    if (!dictionary.ContainsKey(key))
                    {
                        // Single throws when no property, or more than one, has the column's name.
                        dictionaryValue = properties.Single(z => z.Name == y.Key.DisplayName);
                        dictionary.Add(key: key, value: dictionaryValue);
                    }
                    else
                    {
                        dictionaryValue = dictionary[key];
                    }

                    // The value is rendered in default mode with the settings' byte display type
                    // and lookup table, so filter text is matched against the lookup-converted
                    // text.
                    var receivedValue = x.ShowProperty(prop: dictionaryValue,
                                                    toStringMode: ToStringMode.Default,
                                                    byteDisplayType: settings.ByteDisplayType,
                                                    lut: settings.StringLookUpTable);
                    var result = Contains(receivedValue, y.Value);
                    return result;
                }

                return filtersWithContent.All(Interior);
            }

            return Filter;
        }



        /// <summary>
        /// Copies the array into a new list and sorts that list on the calling thread, leaving the
        /// input array's order unchanged.
        /// </summary>
        private static List<WaveformEventContainer<TWaveformEvent>> QuickSortParallelThreadData<TWaveformEvent>(
            CancellationToken cancellationToken,
            WaveformEventContainer<TWaveformEvent>[] waveformEventContainers2,
            ComparisonFunction<WaveformEventContainer<TWaveformEvent>> comparisonFunction)
            where TWaveformEvent : IWaveformEvent
        {
            var sw0 = Stopwatch.StartNew();
            var temp = waveformEventContainers2.ToList();
            AlternativeSortingAlgorithms.QuickSort(temp, comparisonFunction, cancellationToken);

            sw0.Stop();
            return temp;
        }


        private static List<WaveformEventContainer<TWaveformEvent>> QuickSortParallel<TWaveformEvent>(
            CancellationToken cancellationToken,
            int numberOfThreadsToUse,
            WaveformEventContainer<TWaveformEvent>[] waveformEventContainers2,
            ComparisonFunction<WaveformEventContainer<TWaveformEvent>> comparisonFunction) where TWaveformEvent : IWaveformEvent
        {
            var waveformEventContainers = waveformEventContainers2.ToArray();

            var length = waveformEventContainers.Length;

            // Each piece gets length / numberOfThreadsToUse items and the last takes the
            // remainder, so 10 items on 3 threads gives 3, 3, 4, while 2 items on 4 threads gives
            // 0, 0, 0, 2; zero threads throws DivideByZeroException.
            var sizeOfPiece = length / numberOfThreadsToUse;
            var finalIndex = 0;
            var outerLists = new List<List<WaveformEventContainer<TWaveformEvent>>>(numberOfThreadsToUse);
            for (var i = 0; i < numberOfThreadsToUse; i++)
            {
                int min;
                if (i == numberOfThreadsToUse - 1)
                {
                    min = length - finalIndex;
                }
                else
                {
                    min = sizeOfPiece;
                }

                var tempArray = new WaveformEventContainer<TWaveformEvent>[min];
                Array.Copy(sourceArray: waveformEventContainers, sourceIndex: finalIndex, destinationArray: tempArray, destinationIndex: 0, length: min);
                finalIndex += min;
                outerLists.Add(tempArray.ToList());
            }

            cancellationToken.ThrowIfCancellationRequested();

            var sw = Stopwatch.StartNew();


            // Each worker sorts only its own list, so no list is touched by two threads;
            // cancellation inside the sort is swallowed here and surfaces through the check after
            // Parallel.For.
            void SortThisData(int num)
            {
                try
                {
                    var threadStopwatch = Stopwatch.StartNew();
                    AlternativeSortingAlgorithms.QuickSort(outerLists[num], comparisonFunction, cancellationToken);

                    threadStopwatch.Stop();
                }
                catch (OperationCanceledException)
                {
                }
            }
            var parallelForResult = Parallel.For(fromInclusive: 0, toExclusive: numberOfThreadsToUse,
                                                 parallelOptions: new ParallelOptions
                                                 {
                                                     CancellationToken = cancellationToken,
                                                     MaxDegreeOfParallelism = numberOfThreadsToUse
                                                 },
                                                 body: SortThisData);
            sw.Stop();

            cancellationToken.ThrowIfCancellationRequested();


            var sw2 = Stopwatch.StartNew();
            // The merge only produces a fully sorted result because every piece is sorted by this
            // point.
            var returnVal = QuickSortParallelTailBit(outerLists, comparisonFunction, cancellationToken);
            sw2.Stop();

            return returnVal;
        }



        /// <summary>
        /// Returns a copy when the array is ascending or constant, a reversed copy when it is
        /// descending, and null when it is unordered, so a null result means a full sort is still
        /// required.
        /// </summary>
        private static WaveformEventContainer<TWaveformEvent>[] ReverseIfNeeded<TWaveformEvent>(CancellationToken cancellationToken, WaveformEventContainer<TWaveformEvent>[] waveformEventContainers, ComparisonFunction<WaveformEventContainer<TWaveformEvent>> comparisonFunction)
            where TWaveformEvent : IWaveformEvent
        {
            var sw00 = Stopwatch.StartNew();
            var directionOrder = GetDirectionEventsAreAlreadySortedIn(waveformEventContainers: waveformEventContainers, comparisonFunction: comparisonFunction, cancellationToken: cancellationToken);
            sw00.Stop();
            WaveformEventContainer<TWaveformEvent>[] temp;
            switch (directionOrder)
            {
                default:
                    temp = null;
                    break;

                case DetectedEventOrder.InReverseOfRequiredOrder:
                    // the order is backwards, so reverse it
                    temp = waveformEventContainers.Reverse().ToArray();
                    break;

                case DetectedEventOrder.InRequiredOrder:
                case DetectedEventOrder.AllValuesWereEqual:
                    // the order is correct, so can be left alone
                    temp = waveformEventContainers.ToArray();
                    break;
            }

            return @temp;
        }

        /// <summary>
        /// Compares each adjacent pair once and skips equal pairs; the first unequal pair fixes the
        /// direction and any later pair going the other way returns ValuesWereUnordered at once.
        /// For pair results -1, 0, -1 the answer is InRequiredOrder, and for -1, +1 it is
        /// ValuesWereUnordered; arrays of zero or one element have no pairs and report
        /// AllValuesWereEqual.
        /// </summary>
        public static DetectedEventOrder GetDirectionEventsAreAlreadySortedIn<TWaveformEvent>(
            WaveformEventContainer<TWaveformEvent>[] waveformEventContainers,
            ComparisonFunction<WaveformEventContainer<TWaveformEvent>> comparisonFunction,
            CancellationToken cancellationToken)
            where TWaveformEvent : IWaveformEvent
        {
            int? currentAnswerDirection = null;
            for (int i = 0; i < waveformEventContainers.Length - 1; ++i)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var x = waveformEventContainers[i];
                WaveformEventContainer<TWaveformEvent> y = waveformEventContainers[i + 1];
                var localResult = comparisonFunction(x, y);
                if (localResult == 0)
                {
                    continue;
                }

                int direction;
                if (localResult < 0)
                {
                    direction = -1;
                }
                else
                {
                    direction = +1;
                }

                if (currentAnswerDirection is null)
                {
                    currentAnswerDirection = direction;
                }
                else if (currentAnswerDirection != direction)
                {
                    return DetectedEventOrder.ValuesWereUnordered;
                }
            }

            if (currentAnswerDirection is null)
            {
                return DetectedEventOrder.AllValuesWereEqual;
            }
            else if (currentAnswerDirection < 0)
            {
                return DetectedEventOrder.InRequiredOrder;
            }
            else
            {
                return DetectedEventOrder.InReverseOfRequiredOrder;
            }
        }


        /// <summary>
        /// A null left value orders before anything, including another null, so two nulls give -1
        /// rather than 0; otherwise the left value's own CompareTo decides.
        /// </summary>
        private static int CompareFunc(IComparable left, IComparable right)
        {
            if (left is null)
            {
                return -1;
            }
            else
            {
                return left.CompareTo(right);
            }
        }




        /// <summary>
        /// K-way merge of sorted lists, with indexes holding one read cursor per list. Each pass
        /// scans every list's head and takes the smallest, so the cost is total items times number
        /// of lists. The loop ends once every cursor is past the end of its list.
        /// </summary>
        private static List<WaveformEventContainer<TWaveformEvent>> QuickSortParallelTailBit<TWaveformEvent>(
            IReadOnlyList<List<WaveformEventContainer<TWaveformEvent>>> outerList,
            ComparisonFunction<WaveformEventContainer<TWaveformEvent>> comparisonFunction,
            CancellationToken cancellationToken) where TWaveformEvent : IWaveformEvent
        {
            var list0 = outerList.ToList();

            // Capacity is preset to the total item count so the output list never has to grow
            // during the merge.
            var temp = new List<WaveformEventContainer<TWaveformEvent>>(list0.Sum(x => x.Count));

            var numberOfLists = outerList.Count;

            var indexes = new int[outerList.Count];

            while (true)
            {
                WaveformEventContainer<TWaveformEvent> currentItem = null;
                var index = -1;
                for (var j = 0; j < numberOfLists; j++)
                {
                    var num = j;


                    cancellationToken.ThrowIfCancellationRequested();
                    // find first thing that is valid
                    // and if there is something more valid than that, take that


                    var list = list0[j];
                    if (list.Count <= indexes[num])
                    {
                        // we have already gone through and used all of this list of data
                        continue;
                    }

                    var trialItem = list[indexes[num]];


                    // The strict less-than keeps the earlier list's item on ties, so equal items
                    // come out in piece order.
                    if (currentItem is null || comparisonFunction(left: trialItem, right: currentItem) < 0)
                    {
                        currentItem = trialItem;
                        index = j;
                    }
                }

                if (currentItem is null)
                {
                    // all lists are exhausted
                    break;
                }

                // Only the cursor of the list that supplied the chosen item advances, and every
                // other head is compared again on the next pass.
                indexes[index] += 1;
                temp.Add(currentItem);
            }

            return temp;
        }

        /// <summary>
        /// "Required order" here means each unequal adjacent pair compares below zero, that is,
        /// ascending under the comparison function.
        /// </summary>
        public enum DetectedEventOrder
        {
            InRequiredOrder = 0,

            InReverseOfRequiredOrder = 1,

            AllValuesWereEqual = 2,

            ValuesWereUnordered = 3
        }
    }
}
