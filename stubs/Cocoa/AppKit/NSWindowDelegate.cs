// Stand-in for the macOS framework type AppKit.NSWindowDelegate, headless: the window's questions and notices, answered by default.
using Foundation;

namespace AppKit
{
	public partial class NSWindowDelegate : NSObject
	{
		public virtual bool WindowShouldClose (NSObject sender)
		{
			return true;
		}

		public virtual void DidEnterFullScreen (NSNotification notification)
		{
		}

		public virtual void WillEnterFullScreen (NSNotification notification)
		{
		}

		public virtual void WillExitFullScreen (NSNotification notification)
		{
		}

		public virtual void DidExitFullScreen (NSNotification notification)
		{
		}
	}
}
