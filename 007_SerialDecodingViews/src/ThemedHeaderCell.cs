/*
 * Themed table header cell. Both constructors set the White1 background, and the text colour is
 * always Black because the setter ignores every assignment. Before the default drawing, the cell
 * paints its whole frame with a colour that depends on its state. The title is then drawn in a
 * rectangle shifted 5 points in from the left edge.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
    internal sealed class ThemedHeaderCell : NSTableHeaderCell
    {
        #region Constructors
        /// <summary>
        /// Handle constructor used when wrapping an existing native cell. It applies the same
        /// background as the parameterless constructor.
        /// </summary>
        public ThemedHeaderCell(IntPtr handle) : base(handle)
        {
            BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.White1);
        }

        public ThemedHeaderCell()
        {
            BackgroundColor = ThemeColorExtensions.ToNSColor(ThemeArgs.White1);
        }

        /// <summary>
        /// Keeps the current font family but changes the size. It captures StringValue at the time
        /// of the call and replaces any other attributes with only the font, so it must run after
        /// the title is set.
        /// </summary>
        public void ApplyFontSize(int size)
        {
            var ft = NSFont.FromFontName(Font.FontName, size);
            var dict = new NSDictionary(NSStringAttributeKey.Font, ft);
            AttributedStringValue = new NSAttributedString(StringValue, dict);
        }
        #endregion

        #region Overrides
        public override NSColor TextColor
        {
            get {
                return ThemeColorExtensions.ToNSColor(ThemeArgs.Black); }
            set {
                /* NoOp for Text Color */ }
        }

        public override void DrawWithFrame(CGRect cellFrame, NSView inView)
        {
            // Off maps to 1, which selects Grey7. On and Mixed both map to 0, which selects
            // White2.
            int result = State == NSCellStateValue.Off ? 1 : 0;
            var color = result != 0 ? ThemeColorExtensions.ToNSColor(ThemeArgs.Grey7) : ThemeColorExtensions.ToNSColor(ThemeArgs.White2);
            color.SetFill();
            color.SetStroke();
            NSBezierPath nsBezierPath = NSBezierPath.FromRect(cellFrame);
            nsBezierPath.Fill();
            nsBezierPath.Stroke();
            // Default drawing runs on top of the filled and stroked background.
            base.DrawWithFrame(cellFrame, inView);
        }

        public override void DrawInteriorWithFrame(CGRect cellFrame, NSView inView)
        {
            // Routes through this class's own TitleRectForBounds, so the interior is drawn inside
            // the 5-point inset.
            var rect = ((NSCell)this).TitleRectForBounds(cellFrame);
            base.DrawInteriorWithFrame(rect, inView);
        }

        public override CGRect TitleRectForBounds(CGRect theRect)
        {
            var cgRect = base.TitleRectForBounds(theRect);
            cgRect.X = theRect.X + (nfloat)5;
            // Width always shrinks by exactly the 5-point shift, so the right edge stays in place.
            // For example, X = 10 and width 80 become X = 15 and width 75.
            cgRect.Width -= cgRect.X - theRect.X;
            return cgRect;
        }
        #endregion
    }
}
