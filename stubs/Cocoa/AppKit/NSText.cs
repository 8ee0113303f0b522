// Stand-in for the macOS framework type AppKit.NSText, headless: holds its text; the host types into it.
using System;
using CoreGraphics;

namespace AppKit
{
	public partial class NSText : NSView
	{
		public NSText ()
		{
		}

		public NSText (CGRect frameRect) : base (frameRect)
		{
		}

		public NSText (IntPtr handle) : base (handle)
		{
		}

		public event EventHandler TextDidChange;

		public event EventHandler TextDidEndEditing;

		public virtual string Value { get; set; } = string.Empty;

		public virtual bool Editable { get; set; } = true;

		public virtual bool Selectable { get; set; } = true;

		public virtual bool VerticallyResizable { get; set; }

		public virtual bool HorizontallyResizable { get; set; }

		public virtual CGSize MaxSize { get; set; }

		public virtual CGSize MinSize { get; set; }

		internal override string HostText => Value;

		internal override bool HostType (string text)
		{
			if (!Editable)
				return false;
			Value = text;
			// Each typing raises both events; in AppKit, end-editing waits until the text resigns
			// first responder.
			TextDidChange?.Invoke (this, EventArgs.Empty);
			TextDidEndEditing?.Invoke (this, EventArgs.Empty);
			return true;
		}
	}
}
