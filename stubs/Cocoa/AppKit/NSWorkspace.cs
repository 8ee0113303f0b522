// Stand-in for the macOS framework type AppKit.NSWorkspace, headless: there is no browser, so opening a URL prints it.
using System;
using Foundation;

namespace AppKit
{
	public partial class NSWorkspace : NSObject
	{
		static NSWorkspace shared;

		public static NSWorkspace SharedWorkspace => shared ??= new NSWorkspace ();

		public virtual bool OpenUrl (NSUrl url)
		{
			Console.WriteLine ($"{nameof (NSWorkspace)}: open {url?.AbsoluteString}");
			return url != null;
		}
	}
}
