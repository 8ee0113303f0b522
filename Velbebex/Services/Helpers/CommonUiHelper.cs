using System;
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

        /// <summary>
        /// The scroll offset that shows the span between two widgets' positions in a view of the
        /// given height over content of the given height: the far end comes into view, unless
        /// the span is taller than the view, when its near end stays at the top. The offset stays
        /// within the content.
        /// </summary>
        public static double GetYOffsetScrollValueBetweenWidgets(double firstY, double secondY, double viewHeight, double contentHeight)
        {
            var top = Math.Min(firstY, secondY);
            var offset = Math.Min(Math.Max(firstY, secondY) - viewHeight, top);
            return Math.Max(0, Math.Min(offset, contentHeight - viewHeight));
        }
    }
}
