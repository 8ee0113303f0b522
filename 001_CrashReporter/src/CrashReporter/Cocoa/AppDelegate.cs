/*
 * Application delegate that brings the app to the front after launch and, on termination, disposes
 * each open window.
 */
using AppKit;
using Foundation;

namespace CrashReporter.Cocoa
{
	[Register("AppDelegate")]
	public class AppDelegate : NSApplicationDelegate
	{
		public AppDelegate()
		{
		}

		public override void DidFinishLaunching(NSNotification notification)
		{
			NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
		}

		public override void WillTerminate(NSNotification notification)
		{
			foreach (var window in NSApplication.SharedApplication.Windows)
			{
				var windowController = window.WindowController;
				if (windowController != null)
				{
					// The controller is disposed before its window, and only when the window has
					// one.
					windowController.Dispose();
				}
				window.Dispose();
			}
		}
	}
}
