using System;
using AppKit;
using CoreGraphics;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Views;
using Velbebex.Interfaces.Viewports.Enums;

namespace SerialDecodingViews
{
    public partial class DockPanelView
    {
        /// <summary>
        /// A member header grabbed or moved to the screen point: over this view it docks here (the
        /// first time raising GlyphChanged, so the glyphs offered can be set) and the position is
        /// that of the glyph under the point, None between glyphs; elsewhere it undocks.
        /// </summary>
        internal void TrackHeaderDrag(Point location, MemberHeaderView header, NSWindow window)
        {
            var at = Window == null
                ? CGPoint.Empty
                : ConvertPointFromView(new CGPoint(location.X - Window.Frame.X, location.Y - Window.Frame.Y), null);
            if (header == null || Window == null || !Bounds.Contains(at))
            {
                IsDocked = false;
                Position = DockPosition.None;
                return;
            }

            if (!IsDocked)
            {
                IsDocked = true;
                GlyphChanged?.Invoke(new ViewportMemberEventArgs(default(ViewportMemberType)));
            }
            Position = GlyphAt(at.X - Bounds.Width / 2, at.Y - Bounds.Height / 2);
        }

        /// <summary>
        /// The glyph of the centred cluster at the offset from the centre (y upwards), when shown.
        /// </summary>
        private DockPosition GlyphAt(nfloat x, nfloat y)
        {
            var column = (int)Math.Floor((x + ClusterSize / 2) / GlyphSize);
            var row = (int)Math.Floor((ClusterSize / 2 - y) / GlyphSize);
            if (column == 1 && row == 1)
                return Glyph.HasFlag(GlyphShape.Tabbed) ? DockPosition.Tabbed : DockPosition.None;
            if (row == 1 && (column == 0 || column == 2))
                return ShowsHorizontal(Glyph) ? (column == 0 ? DockPosition.Left : DockPosition.Right) : DockPosition.None;
            if (column == 1 && (row == 0 || row == 2))
                return ShowsVertical(Glyph) ? (row == 0 ? DockPosition.Top : DockPosition.Bottom) : DockPosition.None;
            return DockPosition.None;
        }
    }
}
