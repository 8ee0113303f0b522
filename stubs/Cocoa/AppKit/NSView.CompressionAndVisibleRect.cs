// Stand-in for the macOS framework type AppKit.NSView, headless: the request to update constraints and compression resistance priorities are held; the window a view is about to move to is announced; a shown view's visible rect is its bounds.
using System.Collections.Generic;
using CoreGraphics;

namespace AppKit
{
	public partial class NSView
	{
		private readonly Dictionary<NSLayoutConstraintOrientation, float> compressionResistancePriorities = new Dictionary<NSLayoutConstraintOrientation, float> ();

		public virtual bool NeedsUpdateConstraints { get; set; }

		public virtual void ViewWillMoveToWindow (NSWindow newWindow)
		{
		}

		public virtual void SetContentCompressionResistancePriority (float priority, NSLayoutConstraintOrientation orientation)
		{
			compressionResistancePriorities[orientation] = priority;
		}

		/// <summary>Nothing clips here: a view shows its bounds unless it or a superview is hidden.</summary>
		public CGRect VisibleRect ()
		{
			for (var view = this; view != null; view = view.Superview)
				if (view.Hidden)
					return CGRect.Empty;
			return Bounds;
		}
	}
}
