// Stand-in for the macOS framework type AppKit.NSMenu, headless: a titled list of items.
using System;
using System.Collections.Generic;
using Foundation;

namespace AppKit
{
	public partial class NSMenu : NSObject
	{
		readonly List<NSMenuItem> items = new List<NSMenuItem> ();

		public NSMenu ()
		{
		}

		public NSMenu (string title)
		{
			Title = title;
		}

		public NSMenu (IntPtr handle) : base (handle)
		{
		}

		public virtual string Title { get; set; } = string.Empty;

		public NSMenuItem[] Items => items.ToArray ();

		public nint Count => items.Count;

		public void AddItem (NSMenuItem newItem)
		{
			// An item already in another menu is added here; AppKit throws instead.
			items.Add (newItem);
		}

		public void RemoveItem (NSMenuItem item)
		{
			items.Remove (item);
		}

		public void RemoveAllItems ()
		{
			items.Clear ();
		}
	}
}
