// Stand-in for the macOS framework type AppKit.NSStackView, headless: it keeps its arranged views in order; nothing is laid out.
using System.Collections.Generic;
using System.Linq;
using CoreGraphics;

namespace AppKit
{
	public partial class NSStackView : NSView
	{
		readonly List<NSView> arrangedSubviews = new List<NSView> ();

		public NSStackView ()
		{
		}

		public NSStackView (CGRect frameRect) : base (frameRect)
		{
		}

		// A view removed from the stack is no longer arranged.
		public virtual NSUserInterfaceLayoutOrientation Orientation { get; set; }

		public virtual NSStackViewDistribution Distribution { get; set; }

		public virtual nfloat Spacing { get; set; } = 8;

		public NSView [] ArrangedSubviews => arrangedSubviews.Where (view => view.Superview == this).ToArray ();

		public virtual void AddArrangedSubview (NSView view)
		{
			AddSubview (view);
			arrangedSubviews.Add (view);
		}

		public virtual void AddView (NSView view, NSStackViewGravity gravity)
		{
			AddArrangedSubview (view);
		}

		public virtual void SetVisibilityPriority (NSStackViewVisibilityPriority priority, NSView view)
		{
			view.Hidden = priority == NSStackViewVisibilityPriority.NotVisible;
		}
	}
}
