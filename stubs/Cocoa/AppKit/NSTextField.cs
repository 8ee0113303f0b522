// Stand-in for the macOS framework type AppKit.NSTextField, headless: holds its text; the host types into it.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSTextField : NSControl
	{
		public NSTextField ()
		{
		}

		public NSTextField (CGRect frameRect) : base (frameRect)
		{
		}

		public NSTextField (IntPtr handle) : base (handle)
		{
		}

		public event EventHandler Changed;

		public event EventHandler EditingEnded;

		internal override NSCell CreateCell ()
		{
			return new NSTextFieldCell ();
		}

		public virtual bool Editable { get; set; } = true;

		public virtual bool Selectable { get; set; } = true;

		public virtual bool Bezeled { get; set; } = true;

		public virtual bool Bordered { get; set; }

		public virtual bool DrawsBackground { get; set; }

		public virtual bool AllowsEditingTextAttributes { get; set; }

		public virtual bool UsesSingleLineMode { get; set; }

		public virtual nfloat PreferredMaxLayoutWidth { get; set; }

		internal override string HostText => StringValue;

		/// <summary>Typing replaces the text, then Return sends the action and ends the editing.</summary>
		internal override bool HostType (string text)
		{
			if (!Editable || !Enabled)
				return false;
			StringValue = text;
			// As the delegate event of Cocoa, Changed is sent by the text-did-change notification,
			// whose object is this field.
			Changed?.Invoke (NSNotification.FromName ("NSControlTextDidChangeNotification", this), EventArgs.Empty);
			SendAction ();
			DidEndEditing (NSNotification.FromName ("NSTextDidEndEditingNotification", this));
			return true;
		}

		/// <summary>Ends the editing; EditingEnded, likewise, is sent by the did-end-editing notification.</summary>
		public virtual void DidEndEditing (NSNotification notification)
		{
			EditingEnded?.Invoke (NSNotification.FromName ("NSControlTextDidEndEditingNotification", this), EventArgs.Empty);
		}

		/// <summary>Clicking a field starts editing it; it sends no action.</summary>
		public override void MouseDown (NSEvent theEvent)
		{
		}
	}
}
