using System.Linq;

namespace Velbebex.Services.Helpers
{
    public static class CommonUiHelper
    {
        /// <summary>
        /// Splits a width into columns whose widths differ by at most one and add up to it; the
        /// first columns take the remainder (10 in 3 gives 4, 3, 3).
        /// </summary>
        public static int[] Widths(int totalWidth, int columnCount)
        {
            var width = totalWidth / columnCount;
            var remainder = totalWidth % columnCount;
            return Enumerable.Range(0, columnCount).Select(i => width + (i < remainder ? 1 : 0)).ToArray();
        }
    }
}
