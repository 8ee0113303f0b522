using System.Linq;

namespace Velbebex.Services.Helpers
{
    /// <summary>
    /// Whether a draggable splitter borders a viewport: splitter n is the boundary before row or
    /// column n, and it borders the viewport only when another viewport lies on its far side.
    /// </summary>
    public static class ViewportSplitterHelper
    {
        public static bool IsSplitterAbove(int position, int[] positions, int[] splitterIndexes)
        {
            return splitterIndexes.Contains(position) && positions.Any(p => p < position);
        }

        public static bool IsSplitterBelow(int position, int[] positions, int[] splitterIndexes)
        {
            return splitterIndexes.Contains(position + 1) && positions.Any(p => p > position);
        }

        public static bool IsSplitterToLeft(int position, int[] positions, int[] splitterIndexes)
        {
            return IsSplitterAbove(position, positions, splitterIndexes);
        }
    }
}
