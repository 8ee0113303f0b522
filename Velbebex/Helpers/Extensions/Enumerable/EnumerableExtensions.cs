using System.Collections.Generic;
using System.Linq;

namespace Velbebex.Helpers.Extensions.Enumerable
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Whether the sequence holds other items, or the same in another order, than the previous
        /// one; a missing previous sequence counts as a change.
        /// </summary>
        public static bool HasChangedFrom<T>(this IEnumerable<T> current, IEnumerable<T> previous)
        {
            if (previous == null || current == null)
                return !ReferenceEquals(current, previous);
            return !current.SequenceEqual(previous);
        }
    }
}
