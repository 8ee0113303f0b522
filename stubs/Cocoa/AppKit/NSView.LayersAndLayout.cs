// Stand-in for the macOS framework type AppKit.NSView, headless: layers, sizing, drawing and layout hooks, anchors, constraints and point conversion.
using CoreAnimation;
using CoreGraphics;

namespace AppKit
{
	public partial class NSView
	{
		CALayer layer;

		/// <summary>Every view has its layer here, so a layer property set before WantsLayer holds.</summary>
		public virtual CALayer Layer {
			// AppKit gives null here until the view wants a layer or one is set; this stub makes
			// one on first read.
			get => layer ??= new CALayer ();
			set => layer = value;
		}

		public virtual bool WantsLayer { get; set; }

		public virtual void ViewDidMoveToSuperview ()
		{
		}

		public virtual void ViewDidUnhide ()
		{
		}

		public virtual bool AcceptsFirstMouse (NSEvent theEvent) => false;

		public virtual bool NeedsDisplay { get; set; }

		public virtual bool NeedsLayout { get; set; }

		public virtual nfloat AlphaValue { get; set; } = 1;

		public virtual NSFocusRingType FocusRingType { get; set; }

		public virtual bool AutoresizesSubviews { get; set; } = true;

		public virtual bool PostsBoundsChangedNotifications { get; set; }

		public virtual bool IsFlipped => false;

		public virtual CGSize IntrinsicContentSize => new CGSize (-1, -1);

		public virtual void InvalidateIntrinsicContentSize ()
		{
		}

		public virtual void SetFrameSize (CGSize newSize)
		{
			Frame = new CGRect (Frame.Location, newSize);
		}

		public virtual void SetFrameOrigin (CGPoint newOrigin)
		{
			Frame = new CGRect (newOrigin, Frame.Size);
		}

		public virtual void DrawRect (CGRect dirtyRect)
		{
		}

		public virtual bool MouseDownCanMoveWindow => false;

		public virtual void DidChangeBackingProperties ()
		{
		}

		public virtual void UpdateConstraints ()
		{
		}

		public bool IsMouseInRect (CGPoint aPoint, CGRect aRect)
		{
			return aRect.Contains (aPoint);
		}

		/// <summary>A point in aView's coordinates (the window's when null) in this view's: frames are offsets from the superview.</summary>
		public CGPoint ConvertPointFromView (CGPoint aPoint, NSView aView)
		{
			var own = OriginInWindow ();
			var other = aView?.OriginInWindow () ?? CGPoint.Empty;
			return new CGPoint (aPoint.X + other.X - own.X, aPoint.Y + other.Y - own.Y);
		}

		/// <summary>A point in this view's coordinates in aView's (the window's when null).</summary>
		public CGPoint ConvertPointToView (CGPoint aPoint, NSView aView)
		{
			var own = OriginInWindow ();
			var other = aView?.OriginInWindow () ?? CGPoint.Empty;
			return new CGPoint (aPoint.X + own.X - other.X, aPoint.Y + own.Y - other.Y);
		}

		CGPoint OriginInWindow ()
		{
			var origin = CGPoint.Empty;
			// Only frame origins are summed; AppKit also applies each view's bounds origin,
			// flipping and scaling when converting points.
			for (var view = this; view != null; view = view.Superview)
				origin = new CGPoint (origin.X + view.Frame.X, origin.Y + view.Frame.Y);
			return origin;
		}

		public virtual void Layout ()
		{
		}

		public virtual void UpdateLayer ()
		{
		}

		public NSLayoutXAxisAnchor LeftAnchor => new NSLayoutXAxisAnchor (this, NSLayoutAttribute.Left);

		public NSLayoutXAxisAnchor RightAnchor => new NSLayoutXAxisAnchor (this, NSLayoutAttribute.Right);

		public NSLayoutXAxisAnchor CenterXAnchor => new NSLayoutXAxisAnchor (this, NSLayoutAttribute.CenterX);

		public NSLayoutYAxisAnchor TopAnchor => new NSLayoutYAxisAnchor (this, NSLayoutAttribute.Top);

		public NSLayoutYAxisAnchor BottomAnchor => new NSLayoutYAxisAnchor (this, NSLayoutAttribute.Bottom);

		public NSLayoutYAxisAnchor CenterYAnchor => new NSLayoutYAxisAnchor (this, NSLayoutAttribute.CenterY);

		public NSLayoutDimension WidthAnchor => new NSLayoutDimension (this, NSLayoutAttribute.Width);

		public NSLayoutDimension HeightAnchor => new NSLayoutDimension (this, NSLayoutAttribute.Height);

		public virtual void AddConstraints (params NSLayoutConstraint [] constraints)
		{
			foreach (var constraint in constraints)
				AddConstraint (constraint);
		}

		public virtual void RemoveConstraints (NSLayoutConstraint [] constraints)
		{
			foreach (var constraint in constraints)
				RemoveConstraint (constraint);
		}

		public virtual NSView HitTest (CGPoint aPoint)
		{
			// The point is not checked and subviews are not searched; AppKit returns the deepest
			// subview containing the point, or null when it lies outside.
			return Hidden ? null : this;
		}
	}
}
