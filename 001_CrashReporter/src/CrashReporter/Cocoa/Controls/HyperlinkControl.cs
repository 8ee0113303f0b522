/*
 * Shows a text field as a blue hyperlink that is underlined while the mouse is over it and raises
 * OnClicked on a left mouse press. Each hover change rebuilds the whole attributed string through
 * Add from the stored text and font. UpdateTrackingAreas keeps one tracking area that matches the
 * current bounds, so the enter and exit events follow resizes.
 */
using System;
using AppKit;
using Foundation;

namespace CrashReporter.Cocoa.Controls
{
	public class HyperlinkControl : NSTextField
	{
		private readonly NSFont font;

		private readonly string linkText;

		public event Action OnClicked;

		public HyperlinkControl (string text, NSFont font) : base()
		{
			this.font = font;

			this.linkText = text;

			this.Add (NSStringAttributeKey.UnderlineStyle, NSUnderlineStyle.None);
		}

		private void Add (NSString name, object value)
		{
			// The dictionary is built from alternating key/value pairs, and only the first pair
			// changes between calls.
			var dict = new NSDictionary (name, value, NSStringAttributeKey.Cursor, NSCursor.PointingHandCursor, NSStringAttributeKey.UnderlineColor, NSColor.Blue, NSStringAttributeKey.Font, this.font, NSStringAttributeKey.ForegroundColor, NSColor.Blue);

			this.AttributedStringValue = new NSAttributedString (this.linkText, dict);
		}

		public override void ResetCursorRects ()
		{
			this.AddCursorRect (this.Bounds, NSCursor.PointingHandCursor);

			base.ResetCursorRects ();
		}

		public override void MouseEntered (NSEvent theEvent)
		{
			base.MouseEntered (theEvent);

			this.Add (NSStringAttributeKey.UnderlineStyle, NSUnderlineStyle.Single);
		}

		public override void MouseExited (NSEvent theEvent)
		{
			base.MouseExited (theEvent);

			this.Add (NSStringAttributeKey.UnderlineStyle, NSUnderlineStyle.None);
		}

		public override void UpdateTrackingAreas ()
		{
			base.UpdateTrackingAreas ();
			
			// Remove existing tracking areas.
			var trackingAreas = this.TrackingAreas ();

			// Old areas are removed first so that rects from earlier sizes stop sending enter and
			// exit events.
			for (int index = 0; index < trackingAreas.Length; index += 1) {
				var trackingArea = trackingAreas [index];
				this.RemoveTrackingArea (trackingArea);
			}

			// Add new tracking area.
			var trackingOptions = NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.CursorUpdate | NSTrackingAreaOptions.ActiveInActiveApp;

			var bounds = this.Bounds;

			var trackingArea2 = new NSTrackingArea (bounds, trackingOptions, this, null);

			this.AddTrackingArea (trackingArea2);
		}

		public override void MouseDown (NSEvent theEvent)
		{
			// The null check means a click with no subscribers does nothing.
			this.OnClicked?.Invoke ();
		}

		public override void RightMouseDown (NSEvent theEvent)
		{
			// disable default right click behavior
		}
	}
}
