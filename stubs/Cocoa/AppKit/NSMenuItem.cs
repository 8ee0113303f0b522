// Stand-in for the macOS framework type AppKit.NSMenuItem, headless: a title, a state and a handler the host's click invokes.
using System;
using Foundation;

namespace AppKit
{
	public partial class NSMenuItem : NSObject
	{
		public NSMenuItem ()
		{
		}

		public NSMenuItem (string title)
		{
			Title = title;
		}

		public NSMenuItem (string title, EventHandler handler) : this (title)
		{
			Activated += handler;
		}

		public NSMenuItem (string title, string charCode, EventHandler handler) : this (title, handler)
		{
			KeyEquivalent = charCode;
		}

		public NSMenuItem (IntPtr handle) : base (handle)
		{
		}

		public static NSMenuItem SeparatorItem => new NSMenuItem { IsSeparatorItem = true };

		public event EventHandler Activated;

		public virtual string Title { get; set; } = string.Empty;

		public virtual string KeyEquivalent { get; set; } = string.Empty;

		public virtual NSMenu Submenu { get; set; }

		public virtual bool Enabled { get; set; } = true;

		public virtual bool Hidden { get; set; }

		public virtual NSCellStateValue State { get; set; }

		public virtual nint Tag { get; set; }

		public bool IsSeparatorItem { get; private set; }

		/// <summary>What choosing the item does: its handler runs, when the item is enabled.</summary>
		internal void PerformActivate ()
		{
			if (Enabled)
				Activated?.Invoke (this, EventArgs.Empty);
		}

		internal string HostState {
			get {
				var state = State == NSCellStateValue.On ? "on" : null;
				var enabled = Enabled ? null : "disabled";
				return state != null && enabled != null ? state + ", " + enabled : state ?? enabled;
			}
		}
	}
}
