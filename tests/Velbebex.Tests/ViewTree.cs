using System.Collections.Generic;
using System.Linq;
using AppKit;

namespace Velbebex.Tests
{
    /// <summary>
    /// The views the tests look through, depth first.
    /// </summary>
    internal static class ViewTree
    {
        /// <summary>
        /// The view and every view under it.
        /// </summary>
        public static IEnumerable<NSView> Tree(NSView view) => new[] { view }.Concat(view.Subviews.SelectMany(Tree));

        /// <summary>
        /// The views of type T under the view, not the view itself.
        /// </summary>
        public static IEnumerable<T> Descendants<T>(NSView view) => view.Subviews.SelectMany(Tree).OfType<T>();
    }
}
