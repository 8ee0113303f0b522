// Stand-in for the macOS framework type AppKit.NSTextView, headless: the selection notification of a text view.
using System;
using Foundation;

namespace AppKit
{
	public partial class NSTextView
	{
		public static new partial class Notifications
		{
			public static NSObject ObserveDidChangeSelection (NSObject objectToObserve, EventHandler<NSTextViewDidChangeSelectionEventArgs> handler)
			{
				var text = (NSTextView) objectToObserve;
				EventHandler forward = (sender, e) => handler (sender, new NSTextViewDidChangeSelectionEventArgs (new NSNotification ("NSTextViewDidChangeSelectionNotification", text)));
				text.SelectionChanged += forward;
				return new NSObserver (() => text.SelectionChanged -= forward);
			}
		}
	}
}
