// Stand-in for the macOS framework type AppKit.NSApplicationDelegate, headless: the application calls it at launch, with each file to open, and at termination.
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

		public virtual bool OpenFile (NSApplication sender, string filename)
		{
			return false;
		}

		public virtual void WillTerminate (NSNotification notification)
		{
		}
	}
}
