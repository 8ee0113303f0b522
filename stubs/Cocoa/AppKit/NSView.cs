// Stand-in for the macOS framework type AppKit.NSView, headless: views form a tree, constraints are stored, not solved.
using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSView : NSResponder
	{
		readonly List<NSView> subviews = new List<NSView> ();
		readonly List<NSLayoutConstraint> constraints = new List<NSLayoutConstraint> ();
		readonly List<NSTrackingArea> trackingAreas = new List<NSTrackingArea> ();
		readonly List<(CGRect Rect, NSCursor Cursor)> cursorRects = new List<(CGRect, NSCursor)> ();
		CGRect frame;

		public NSView ()
		{
		}

		public NSView (CGRect frameRect)
		{
			frame = frameRect;
		}

		public NSView (IntPtr handle) : base (handle)
		{
		}

		/// <summary>The window whose content view this is, when it is one.</summary>
		internal NSWindow ContentWindow { get; set; }

		public NSView Superview { get; private set; }

		public NSView[] Subviews => subviews.ToArray ();

		public NSWindow Window => Superview != null ? Superview.Window : ContentWindow;

		public virtual CGRect Frame {
			get => frame;
			set => frame = value;
		}

		public virtual CGRect Bounds {
			get => new CGRect (CGPoint.Empty, frame.Size);
			set => frame.Size = value.Size;
		}

		bool hidden;

		/// <summary>Hiding a shown view tells it, through ViewDidHide; showing a hidden one, through ViewDidUnhide.</summary>
		public virtual bool Hidden {
			get => hidden;
			set {
				var unhidden = hidden && !value;
				var hiding = value && !hidden;
				hidden = value;
				if (unhidden)
					ViewDidUnhide ();
				if (hiding)
					ViewDidHide ();
			}
		}

		public virtual bool TranslatesAutoresizingMaskIntoConstraints { get; set; } = true;

		public virtual NSViewResizingMask AutoresizingMask { get; set; }

		public NSLayoutConstraint[] Constraints => constraints.ToArray ();

		public virtual void AddSubview (NSView aView)
		{
			aView.RemoveFromSuperview ();
			subviews.Add (aView);
			aView.Superview = this;
			aView.ViewDidMoveToSuperview ();
		}

		public virtual void RemoveFromSuperview ()
		{
			if (Superview == null)
				return;
			Superview.subviews.Remove (this);
			Superview = null;
			ViewDidMoveToSuperview ();
		}

		public virtual void AddConstraint (NSLayoutConstraint constraint)
		{
			constraints.Add (constraint);
		}

		public virtual void RemoveConstraint (NSLayoutConstraint constraint)
		{
			constraints.Remove (constraint);
		}

		public virtual void ResetCursorRects ()
		{
		}

		public void AddCursorRect (CGRect aRect, NSCursor cursor)
		{
			cursorRects.Add ((aRect, cursor));
		}

		public virtual void UpdateTrackingAreas ()
		{
		}

		public NSTrackingArea[] TrackingAreas ()
		{
			return trackingAreas.ToArray ();
		}

		public void AddTrackingArea (NSTrackingArea trackingArea)
		{
			trackingAreas.Add (trackingArea);
		}

		public void RemoveTrackingArea (NSTrackingArea trackingArea)
		{
			trackingAreas.Remove (trackingArea);
		}

		/// <summary>The text the host's <c>show</c> prints for this view, if any.</summary>
		internal virtual string HostText => null;

		/// <summary>The state the host's <c>show</c> prints for this view (on/off, disabled), if any.</summary>
		internal virtual string HostState => null;

		/// <summary>What the host's <c>type N TEXT</c> does: only text views accept it.</summary>
		internal virtual bool HostType (string text)
		{
			return false;
		}
	}
}
