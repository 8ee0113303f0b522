// Stand-in for the macOS framework type AppKit.NSPrintOperation, headless: there is no printer, so running it prints
// a line naming the view's pages and, on the main loop, tells the delegate it succeeded through the method exported
// under the selector's name.
using System;
using System.Linq;
using System.Reflection;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	public partial class NSPrintOperation : NSObject
	{
		NSView view;
		NSPrintInfo printInfo;

		public static NSPrintOperation FromView (NSView view, NSPrintInfo printInfo)
		{
			return new NSPrintOperation { view = view, printInfo = printInfo };
		}

		public void RunOperationModal (NSWindow docWindow, NSObject del, Selector didRunSelector, IntPtr contextInfo)
		{
			Console.WriteLine ($"{nameof (NSPrintOperation)}: printed {view.Subviews.Length} page(s) on {printInfo.PaperSize.Width}x{printInfo.PaperSize.Height} paper");
			var method = del?.GetType ().GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault (m => m.GetCustomAttribute<ExportAttribute> ()?.Selector == didRunSelector.Name);
			if (method != null)
				NSApplication.SharedApplication.PostToMainThread (() => method.Invoke (del, new object [] { (nint)0, true, (nint)(long)contextInfo }));
		}
	}
}
