using Foundation;
using AppKit;
using System.CodeDom.Compiler;
using CoreGraphics;

namespace CrashReporter.Cocoa
{
	public partial class CrashReportViewer : NSWindow
	{
		NSTextView textView;
		NSScrollView scrollView;

		public void ShowReport (string report)
		{
			this.textView.Value = report;

			NSApplication.SharedApplication.RunModalForWindow (this);
		}

		public void CloseReport ()
		{
			NSApplication.SharedApplication.StopModal ();
		}

		void InitializeComponents ()
		{
			textView = new NSTextView () { Value = string.Empty, 
				TranslatesAutoresizingMaskIntoConstraints = true,
				VerticallyResizable = true, 
				HorizontallyResizable = true,
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable
			};


			scrollView = new NSScrollView() {
				HasVerticalScroller = true,
				HasHorizontalScroller = true, 
				AutohidesScrollers = true,
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable
			};

			scrollView.DocumentView = textView;

			textView.TextContainer.WidthTracksTextView = false;

			textView.MaxSize = new CGSize (float.MaxValue, float.MaxValue);
			textView.TextContainer.Size = textView.MaxSize;
			ContentView = scrollView;

			ContentView.AddConstraint (NSLayoutConstraint.Create (textView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1, 0));
			ContentView.AddConstraint (NSLayoutConstraint.Create (textView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, 0));
			ContentView.AddConstraint (NSLayoutConstraint.Create (textView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1, 0));
			ContentView.AddConstraint (NSLayoutConstraint.Create (textView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1, 0));

			ContentView.AddConstraint (NSLayoutConstraint.Create (ContentView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 750));
			ContentView.AddConstraint (NSLayoutConstraint.Create (ContentView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 600));
		}
	}
}
