using System;
using System.Collections.Concurrent;
using System.Linq;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;

namespace Velbebex.Services.PopupService
{
    public abstract class PopupServiceBase : IPopupService
    {
        /// <summary>
        /// The open popups' views by the type of their view model.
        /// </summary>
        protected static readonly ConcurrentDictionary<Type, object> OpenPopups = new ConcurrentDictionary<Type, object>();

        public abstract void ShowPopup(ViewModelBase vm, IPopupSettings settings, PopupRelation popupRelation = PopupRelation.None);

        public abstract IPopupWindow ShowPopupWindow(object body, IPopupSettings settings);

        public abstract void PopDown(IPopupWindow popup);

        /// <summary>
        /// The width of the parent of the first placement.
        /// </summary>
        protected static int GetParentWidth(IPopupSettings settings)
        {
            var parent = settings.Positions?.FirstOrDefault()?.Parent;
            return parent == null ? 0 : parent.Right - parent.Left;
        }

        /// <summary>
        /// The top-left screen point (y downwards) of the first placement that keeps a popup of
        /// the size off the screen's top and left edges.
        /// </summary>
        protected Point ComputeNewPopupPosition(IPopupSettings settings, IPopupSize size)
        {
            foreach (var position in settings.Positions ?? Enumerable.Empty<IPopupPosition>())
            {
                if (position.Parent == null)
                    continue;
                var parent = position.Parent;
                int parentX = Horizontal(position.ParentRelation), parentY = Vertical(position.ParentRelation);
                int childX = Horizontal(position.ChildRelation), childY = Vertical(position.ChildRelation);
                var x = PointOn(parentX, parent.Left, parent.Right) - PointOn(childX, 0, size.Width);
                var y = PointOn(parentY, parent.Top, parent.Bottom) - PointOn(childY, 0, size.Height);
                var gap = position.Offset + settings.OffsetFromParent;
                // The gap moves the popup away from the edge it meets.
                x += gap * Away(parentX, childX);
                y += gap * Away(parentY, childY);
                if (x >= 0 && y >= 0)
                    return new Point(x, y);
            }
            throw new PositionNotResolvable("No popup position fits the screen.");
        }

        // The relation's edges on one axis: 1 the low edge (left, top), 2 the high edge (right,
        // bottom), 0 or 3 the middle.
        private static int Horizontal(PopupRelation relation) => (int)relation & 3;

        private static int Vertical(PopupRelation relation) => ((int)relation >> 2) & 3;

        private static int PointOn(int edges, int low, int high)
        {
            return edges == 1 ? low : edges == 2 ? high : (low + high) / 2;
        }

        private static int Away(int parentEdges, int childEdges)
        {
            return parentEdges == 2 && childEdges == 1 ? 1 : parentEdges == 1 && childEdges == 2 ? -1 : 0;
        }
    }
}
