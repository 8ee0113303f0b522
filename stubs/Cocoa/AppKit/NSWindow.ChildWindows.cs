// Stand-in for the macOS framework type AppKit.NSWindow, headless: title bar transparency, background colour and child windows. Child windows are
// held in a list and shown with their parent.
using System;
using System.Collections.Generic;

namespace AppKit
{
	public partial class NSWindow
	{
		readonly List<NSWindow> childWindows = new List<NSWindow> ();

		public virtual bool TitlebarAppearsTransparent { get; set; }

		public virtual NSColor BackgroundColor { get; set; }

		public NSWindow[] ChildWindows {
			get {
				lock (childWindows)
					return childWindows.ToArray ();
			}
		}

		public NSWindow ParentWindow { get; private set; }

		public virtual void AddChildWindow (NSWindow childWin, NSWindowOrderingMode place)
		{
			lock (childWindows)
				if (!childWindows.Contains (childWin))
					childWindows.Add (childWin);
			childWin.ParentWindow = this;
		}

		/// <summary>No key equivalent is handled unless a window says so.</summary>
		public virtual bool PerformKeyEquivalent (NSEvent theEvent)
		{
			return false;
		}

		public virtual void RemoveChildWindow (NSWindow childWin)
		{
			lock (childWindows)
				childWindows.Remove (childWin);
			childWin.ParentWindow = null;
		}
	}
}
