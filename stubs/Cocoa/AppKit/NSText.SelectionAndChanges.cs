// Stand-in for the macOS framework type AppKit.NSText, headless: the selection and the change notifications of a text editor.
using System;
using Foundation;

namespace AppKit
{
	public partial class NSText
	{
		NSRange selectedRange;

		internal event EventHandler SelectionChanged;

		public virtual NSRange SelectedRange {
			get => selectedRange;
			set {
				selectedRange = value;
				SelectionChanged?.Invoke (this, EventArgs.Empty);
			}
		}

		public static partial class Notifications
		{
			public static NSObject ObserveDidChange (NSObject objectToObserve, EventHandler<NSNotificationEventArgs> handler)
			{
				var text = (NSText) objectToObserve;
				EventHandler forward = (sender, e) => handler (sender, new NSNotificationEventArgs (new NSNotification ("NSTextDidChangeNotification", text)));
				text.TextDidChange += forward;
				return new NSObserver (() => text.TextDidChange -= forward);
			}
		}
	}
}
