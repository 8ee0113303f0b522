// Stand-in for the macOS framework type AppKit.NSControl, headless: holds its value and sends its action on click.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSControl : NSView
	{
		NSCell cell;

		public NSControl ()
		{
		}

		public NSControl (CGRect frameRect) : base (frameRect)
		{
		}

		public NSControl (IntPtr handle) : base (handle)
		{
		}

		public event EventHandler Activated;

		public virtual NSCell Cell {
			get => cell ??= CreateCell ();
			set => cell = value;
		}

		/// <summary>The cell a control makes for itself when none was set.</summary>
		internal virtual NSCell CreateCell ()
		{
			return new NSCell ();
		}

		public virtual bool Enabled { get; set; } = true;

		public virtual string StringValue { get; set; } = string.Empty;

		public virtual NSAttributedString AttributedStringValue {
			get => new NSAttributedString (StringValue);
			set => StringValue = value?.Value ?? string.Empty;
		}

		public virtual NSFont Font { get; set; }

		public virtual NSTextAlignment Alignment { get; set; }

		/// <summary>A click tracked by the control sends its action.</summary>
		public override void MouseDown (NSEvent theEvent)
		{
			if (Enabled)
				PerformClick (this);
		}

		public virtual void PerformClick (NSObject sender)
		{
			if (Enabled)
				SendAction ();
		}

		/// <summary>Sends the control's action to whoever listens.</summary>
		protected void SendAction ()
		{
			Activated?.Invoke (this, EventArgs.Empty);
		}

		internal override string HostState => Enabled ? null : "disabled";
	}
}
