// Stand-in for the macOS framework type AppKit.NSAlert, headless: RunModal shows a window with the texts and buttons
// and runs the main loop until a button is clicked.
using System.Collections.Generic;
using Foundation;

namespace AppKit
{
	public partial class NSAlert : NSObject
	{
		const int FirstButtonReturn = 1000;

		readonly List<NSButton> buttons = new List<NSButton> ();

		public NSAlert ()
		{
		}

		public virtual string MessageText { get; set; } = string.Empty;

		public virtual string InformativeText { get; set; } = string.Empty;

		public NSButton[] Buttons => buttons.ToArray ();

		public NSWindow Window { get; } = new NSPanel ();

		public NSButton AddButton (string title)
		{
			var button = new NSButton { Title = title };
			var code = FirstButtonReturn + buttons.Count;
			button.Activated += (sender, e) => NSApplication.SharedApplication.StopModalWithCode (code);
			buttons.Add (button);
			return button;
		}

		/// <summary>Gives 1000 for the first button, 1001 for the second...; an alert without buttons gets an OK button.</summary>
		public nint RunModal ()
		{
			if (buttons.Count == 0)
				AddButton ("OK");
			var content = Window.ContentView;
			foreach (var view in content.Subviews)
				view.RemoveFromSuperview ();
			content.AddSubview (new NSTextField { StringValue = MessageText, Editable = false });
			content.AddSubview (new NSTextField { StringValue = InformativeText, Editable = false });
			buttons.ForEach (content.AddSubview);
			var response = NSApplication.SharedApplication.RunModalForWindow (Window);
			Window.OrderOut (this);
			return response;
		}
	}
}
