// Stand-in for the macOS framework type AppKit.NSViewController, headless: loads a plain view on first use and hears of its window's appearing.
using System;
using Foundation;

namespace AppKit
{
	public partial class NSViewController : NSResponder
	{
		NSView view;

		public NSViewController ()
		{
		}

		public NSViewController (IntPtr handle) : base (handle)
		{
		}

		public virtual NSView View {
			get {
				if (view == null) {
					LoadView ();
					view ??= new NSView ();
					ViewDidLoad ();
				}
				return view;
			}
			set => view = value;
		}

		public virtual string Title { get; set; }

		public virtual NSObject RepresentedObject { get; set; }

		public virtual void LoadView ()
		{
			view = new NSView ();
		}

		public virtual void ViewDidLoad ()
		{
		}

		public virtual void ViewWillAppear ()
		{
		}

		public virtual void ViewDidAppear ()
		{
		}

		public virtual void ViewWillDisappear ()
		{
		}

		public virtual void ViewDidDisappear ()
		{
		}
	}
}
