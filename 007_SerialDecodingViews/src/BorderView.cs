/*
 * Draws a border inside the rectangle passed to DrawRect, stroking only the edges whose flags are
 * set in BorderEdges, in a color built from the Theme property. Setting BorderWidth, BorderEdges
 * or Theme marks the view for redraw. OnThemeChanged has the synchronizer run Redraw on the main
 * thread. The stroke color is rebuilt on every draw and the previous one disposed; disposing
 * releases the theme subscription and the last color.
 */
using System;
using AppKit;
using CoreGraphics;
using Velbebex.Interop.MacOSX;
using Velbebex.Services.Themes;
using Velbebex.MVVM.Interfaces;

namespace SerialDecodingViews
{
	public partial class BorderView: ResizableView
	{
		// Fields.
		private readonly IDisposable themeSubscription;
		private readonly ISynchronizer synchronizer;
		private nfloat borderWidth;
		private BorderEdges edges;
		private ThemeArgs theme;
		private NSColor color;

		//Properties.

		public nfloat BorderWidth {
			get {
				return this.borderWidth;
			}
			set {
				this.borderWidth = value;
				this.NeedsDisplay = true;
			}
		}

		public BorderEdges BorderEdges {
			get {
				return this.edges;
			}
			set {
				this.edges = value;
				this.NeedsDisplay = true;
			}
		}

		public ThemeArgs Theme {
			get {
				return this.theme;
			}
			set {
				this.theme = value;
				this.NeedsDisplay = true;
			}
		}

		// Methods.
		public override void DrawRect (CGRect rectangle)
		{
			CGPoint p1, p2, p3, p4, p5, p6, p7, p8;
			// FromRect only supplies a path object; its points are cleared below before the border
			// is traced.
			NSBezierPath path = NSBezierPath.FromRect (rectangle);
			{
				path.LineWidth = this.BorderWidth;
				path.LineCapStyle = NSLineCapStyle.Square;
				path.LineJoinStyle = NSLineJoinStyle.Round;

				// Dispose the color from the previous draw before replacing it, so only the latest
				// one stays alive.
				NSColor c = this.color;
				if (c != null) {
					c.Dispose ();
				}

				this.color = ThemeColorExtensions.ToNSColor (this.theme);

				this.color.SetStroke ();

				p1 = new CGPoint (rectangle.Left, rectangle.Top);
				p4 = new CGPoint (rectangle.Right, rectangle.Top);
				p6 = new CGPoint (rectangle.Right, rectangle.Bottom);
				p7 = new CGPoint (rectangle.Left, rectangle.Bottom);

				// Corners are inset by half the border width because the stroke is centred on the
				// path; width 4 in a 100x50 rectangle at origin gives corners (2,2), (98,2),
				// (98,48) and (2,48).
				p2 = new CGPoint (p1.X + this.BorderWidth / 2, p1.Y + this.BorderWidth / 2);
				p3 = new CGPoint (p4.X - this.BorderWidth / 2, p4.Y + this.BorderWidth / 2);
				p5 = new CGPoint (p6.X - this.BorderWidth / 2, p6.Y - this.BorderWidth / 2);
				p8 = new CGPoint (p7.X + this.BorderWidth / 2, p7.Y - this.BorderWidth / 2);

				path.RemoveAllPoints ();
				path.Append (new CGPoint[] { p2 });

				// Each edge either draws a line or just moves the pen to the next corner, so
				// missing edges leave gaps while later edges still start from the right corner.
				if (this.HasEdge (BorderEdges.Top)) {
					path.LineTo (p3);
				} else {
					path.MoveTo (p3);
				}

				if (this.HasEdge (BorderEdges.Right)) {
					path.LineTo (p5);
				} else {
					path.MoveTo (p5);
				}

				if (this.HasEdge (BorderEdges.Bottom)) {
					path.LineTo (p8);
				} else {
					path.MoveTo (p8);
				}

				if (this.HasEdge (BorderEdges.Left)) {
					path.LineTo (p2);
				} else {
					path.MoveTo (p2);
				}

				path.Stroke ();
			}

		}

        private bool HasEdge (BorderEdges edge)
		{
			// True only when every bit of edge is set; with Top|Left, HasEdge(Top) is true and
			// HasEdge(Right) is false.
			return (this.BorderEdges & edge) == edge;
		}

		private void OnThemeChanged(Velbebex.Services.Themes.Theme newTheme)
		{
			this.synchronizer.InvokeOnMainThread (this.Redraw);
		}

		protected override void Dispose (bool disposing)
        {

            if (disposing)
			{
				IDisposable d = this.themeSubscription;
				if (d != null) {
					d.Dispose ();
				}

				NSColor c = this.color;
				if (c != null) {
					c.Dispose ();
				}
			}
			base.Dispose (disposing);
		}

		private void Redraw ()
		{
			this.NeedsDisplay = true;
		}
	}



}
