// Stand-in for the macOS framework type AppKit.NSButton, headless: a title and a state; a click toggles a checkbox and sends the action.
using System;
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSButton : NSControl
	{
		/// <summary>
		/// The type is only stored here and steers the click and state handling below; unlike
		/// AppKit, setting it changes nothing about the look.
		/// </summary>
		NSButtonType buttonType = NSButtonType.MomentaryPushIn;

		public NSButton ()
		{
		}

		public NSButton (CGRect frameRect) : base (frameRect)
		{
		}

		public NSButton (IntPtr handle) : base (handle)
		{
		}

		public virtual string Title { get; set; } = string.Empty;

		public virtual NSCellStateValue State { get; set; }

		public virtual NSBezelStyle BezelStyle { get; set; }

		public virtual void SetButtonType (NSButtonType aType)
		{
			buttonType = aType;
		}

		bool Toggles => buttonType == NSButtonType.Switch || buttonType == NSButtonType.Radio
			|| buttonType == NSButtonType.PushOnPushOff || buttonType == NSButtonType.Toggle || buttonType == NSButtonType.OnOff;

		public override void PerformClick (NSObject sender)
		{
			if (!Enabled)
				return;
			if (buttonType == NSButtonType.Radio)
				State = NSCellStateValue.On;
			else if (Toggles)
				State = State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
			SendAction ();
		}

		internal override string HostText => Title;

		internal override string HostState {
			get {
				var state = Toggles ? (State == NSCellStateValue.On ? "on" : State == NSCellStateValue.Off ? "off" : "mixed") : null;
				var enabled = base.HostState;
				return state != null && enabled != null ? state + ", " + enabled : state ?? enabled;
			}
		}
	}
}
