// Stand-in for the macOS framework type AppKit.NSApplication, headless: the text host's commands, read from standard input
// one a line: show [N], click N, dclick N, type N TEXT, paste, quit. The end of input quits too.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CoreGraphics;

namespace AppKit
{
	public partial class NSApplication
	{
		BlockingCollection<string> commands;
		readonly List<NSPopover> popovers = new List<NSPopover> ();

		internal void AddPopover (NSPopover popover)
		{
			lock (popovers)
				if (!popovers.Contains (popover))
					popovers.Add (popover);
		}

		internal void RemovePopover (NSPopover popover)
		{
			lock (popovers)
				popovers.Remove (popover);
		}

		/// <summary>One line of the <c>show</c> listing: what it stands for and how deep it is.</summary>
		class HostEntry
		{
			public int Depth;
			public object Target;
			public string Line;
		}

		/// <summary>
		/// Unlike AppKit, which gets its events from the window server, this stub reads standard
		/// input lines on a background thread. Each line, and the end of input, posts an empty
		/// action, because the main loop blocks on its work queue once no command is waiting, and
		/// the empty action wakes it to take the command.
		/// </summary>
		void StartCommandReader ()
		{
			if (commands != null)
				return;
			commands = new BlockingCollection<string> ();
			var reader = new Thread (() => {
				string line;
				while ((line = Console.In.ReadLine ()) != null) {
					commands.Add (line);
					PostToMainThread (() => { });
				}
				commands.CompleteAdding ();
				PostToMainThread (() => { });
			}) { IsBackground = true, Name = "Command reader" };
			reader.Start ();
		}

		bool TryRunCommand ()
		{
			if (commands == null)
				return false;
			if (commands.TryTake (out var line)) {
				RunCommand (line.Trim ());
				return true;
			}
			// Here the end of standard input terminates the application once every line has been
			// run, which AppKit never does.
			if (commands.IsCompleted && !Terminated) {
				Terminate (this);
				return true;
			}
			return false;
		}

		/// <summary>Prints the prompt and takes the next input line; an empty line or the end of input gives null.</summary>
		internal string HostPrompt (string prompt)
		{
			Console.WriteLine (prompt);
			if (commands == null || !commands.TryTake (out var line, Timeout.Infinite))
				return null;
			return string.IsNullOrWhiteSpace (line) ? null : line.Trim ();
		}

		void RunCommand (string line)
		{
			var parts = line.Split (' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
				return;
			var entries = HostEntries ();
			int number = 0;
			bool numbered = parts.Length > 1 && int.TryParse (parts [1], out number) && number >= 1 && number <= entries.Count;
			switch (parts [0]) {
			case "quit":
				Terminate (this);
				return;
			case "paste":
				var pasteboard = NSPasteboard.GeneralPasteboard;
				foreach (var type in pasteboard.Types) {
					var rep = (pasteboard.HostItem (type) as NSImage)?.Representations ().FirstOrDefault ();
					Console.WriteLine (rep != null ? $"{type}: image {rep.PixelsWide} x {rep.PixelsHigh} pixels" : $"{type}:\n{pasteboard.GetStringForType (type)}");
				}
				return;
			case "show" when parts.Length == 1:
				entries.ForEach (e => Console.WriteLine (e.Line));
				return;
			case "show" when numbered:
				var root = entries [number - 1];
				Console.WriteLine (root.Line);
				for (int i = number; i < entries.Count && entries [i].Depth > root.Depth; i++)
					Console.WriteLine (entries [i].Line);
				return;
			case "click" when numbered:
				Click (entries [number - 1].Target);
				return;
			case "dclick" when numbered:
				Click (entries [number - 1].Target);
				Click (entries [number - 1].Target, 2);
				return;
			case "type" when numbered && parts.Length == 3:
				if (!(entries [number - 1].Target is NSView view && view.HostType (parts [2])))
					Console.WriteLine ($"{number} does not take text");
				return;
			}
			Console.WriteLine ($"unknown command or number: {line} (commands: show [N], click N, dclick N, type N TEXT, paste, quit)");
		}

		static void Click (object target, int clickCount = 1)
		{
			switch (target) {
			case NSWindow window:
				window.PerformClose (null);
				break;
			case NSPopover popover:
				popover.Close ();
				break;
			case NSMenuItem item:
				item.PerformActivate ();
				break;
			case NSView view:
				// Nothing lays views out: one never given a size gets a unit one, so that a view
				// checking the click against its own bounds sees it inside.
				if (view.Frame.Width <= 0 || view.Frame.Height <= 0)
					view.Frame = new CGRect (view.Frame.X, view.Frame.Y, 1, 1);
				var frame = view.Frame;
				var centre = new CGPoint (frame.GetMidX (), frame.GetMidY ());
				for (var parent = view.Superview; parent != null; parent = parent.Superview)
					centre = new CGPoint (centre.X + parent.Frame.X, centre.Y + parent.Frame.Y);
				view.MouseDown (new NSEvent (NSEventType.LeftMouseDown, centre, view.Window, clickCount));
				view.MouseUp (new NSEvent (NSEventType.LeftMouseUp, centre, view.Window, clickCount));
				break;
			}
		}

		/// <summary>Every visible window with its visible views (its title bar's first), then every shown popover's view, then the main menu, numbered in that order.</summary>
		List<HostEntry> HostEntries ()
		{
			var entries = new List<HostEntry> ();
			foreach (var window in Windows) {
				if (!window.IsVisible)
					continue;
				Add (entries, 0, window, window.GetType ().Name, window.Title, null);
				foreach (var accessory in window.TitlebarAccessoryViewControllers)
					if (accessory.View != null)
						AddView (entries, 1, accessory.View);
				if (window.ContentView != null)
					AddView (entries, 1, window.ContentView);
			}
			lock (popovers)
				foreach (var popover in popovers) {
					Add (entries, 0, popover, popover.GetType ().Name, null, null);
					if (popover.ContentViewController?.View != null)
						AddView (entries, 1, popover.ContentViewController.View);
				}
			if (MainMenu != null)
				AddMenu (entries, 0, MainMenu);
			return entries;
		}

		static void AddView (List<HostEntry> entries, int depth, NSView view)
		{
			if (view.Hidden)
				return;
			Add (entries, depth, view, view.GetType ().Name, view.HostText, view.HostState);
			foreach (var subview in view.Subviews)
				AddView (entries, depth + 1, subview);
		}

		static void AddMenu (List<HostEntry> entries, int depth, NSMenu menu)
		{
			foreach (var item in menu.Items) {
				if (item.Hidden || item.IsSeparatorItem)
					continue;
				Add (entries, depth, item, "NSMenuItem", item.Title, item.HostState);
				if (item.Submenu != null)
					AddMenu (entries, depth + 1, item.Submenu);
			}
		}

		static void Add (List<HostEntry> entries, int depth, object target, string kind, string text, string state)
		{
			var line = new string (' ', depth * 2) + $"{entries.Count + 1}. {kind}";
			if (!string.IsNullOrEmpty (text))
				line += $" \"{text.Replace ("\r", "").Replace ("\n", "\\n")}\"";
			if (!string.IsNullOrEmpty (state))
				line += $" ({state})";
			entries.Add (new HostEntry { Depth = depth, Target = target, Line = line });
		}
	}
}
