// Stand-in for the macOS framework type AppKit.NSApplicationDelegate, headless: the application calls it at launch and termination.
using System;
using Foundation;

namespace AppKit
{
	public partial class NSApplicationDelegate : NSObject
	{
		public NSApplicationDelegate ()
		{
		}

		public NSApplicationDelegate (IntPtr handle) : base (handle)
		{
		}

		public virtual void DidFinishLaunching (NSNotification notification)
		{
		}

		public virtual void WillTerminate (NSNotification notification)
		{
		}
	}
}
