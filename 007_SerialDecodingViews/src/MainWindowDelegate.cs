/*
 * Relays window delegate callbacks to events for moves, full-screen transitions and close
 * attempts; closing can be vetoed through a shared flag, and entering full screen activates the
 * search window when one was supplied.
 */
using System;
using AppKit;
using Foundation;

namespace SerialDecodingViews
{
	public class MainWindowDelegate : NSWindowDelegate
	{
		readonly SearchWindow searchWindow;
		public event EventHandler<FlagEventArgs> CloseRequested;
		public event Action<NSNotification> WindowMoved;
		public event Action<NSNotification> FullScreenEntering;
		public event Action<NSNotification> FullScreenExiting;

		public MainWindowDelegate(SearchWindow searchWindow)
		{
			this.searchWindow = searchWindow;
		}

		public MainWindowDelegate()
		{
		}

		public override bool WindowShouldClose(NSObject sender)
		{
			var args = new FlagEventArgs();

			if (CloseRequested != null)
			{
				CloseRequested(sender, args);
			}

			// Any CloseRequested handler that sets the flag cancels the close; with no subscribers
			// the window closes.
			return args.IsSet == false;
		}


		/// <summary>
		/// The Export attribute binds this method to the windowDidMove: selector, since it is not
		/// an override.
		/// </summary>
		[Export("windowDidMove:")]
		public void WindowDidMove(NSNotification notification)
		{
			if (WindowMoved != null)
				WindowMoved(notification);
		}

		[Export("windowDidEnterFullScreen:")]
		public override void DidEnterFullScreen(NSNotification notification)
		{
			if (searchWindow != null)
			{
				searchWindow.Activate();
			}
		}

		public override void WillEnterFullScreen(NSNotification notification)
		{
			if (FullScreenEntering != null)
				FullScreenEntering(notification);
		}

		public override void WillExitFullScreen(NSNotification notification)
		{
			if (FullScreenExiting != null)
				FullScreenExiting(notification);
		}
	}
}
