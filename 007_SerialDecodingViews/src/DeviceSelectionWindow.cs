using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Dialogs;

namespace SerialDecodingViews
{
	/// <summary>
	/// The devices found, one item view each, above a Cancel button; the window closes when its
	/// view model is done.
	/// </summary>
	public class DeviceSelectionWindow : NSWindow
	{
		private const NSWindowStyle WindowStyle = NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.DocModal;

		private readonly DeviceSelectionViewModel viewModel;

		private readonly CompositeDisposable disposables = new CompositeDisposable ();

		private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator> (VelbebexIoC.DefaultInstanceName);

		private ThemedButton3 cancelButton;

		public DeviceSelectionWindow (DeviceSelectionViewModel viewModel)
			: base (new CGRect (0, 0, 0, 0), WindowStyle, NSBackingStore.Buffered, false)
		{
			this.viewModel = viewModel;
			BuildLayout ();
			disposables.Add (this.Localize (() => Title, "Toolbars.ConnectDevice.Label"));
			disposables.Add (cancelButton.Localize ("CommonTerms.Cancel"));
			disposables.Add (cancelButton.BindCommand (viewModel.CloseCommand));
			disposables.Add (viewModel.AttachMethodUp (() => viewModel.IsClosed, closed => {
				if (closed)
					Close ();
			}));
		}

		private void BuildLayout ()
		{
			ContentView = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };
			NSView above = null;
			// Each device's view comes from the view locator, by the runtime type of its item.
			foreach (var device in viewModel.Devices) {
				if (viewLocator.CreateView (device.GetType (), device) is NSView itemView) {
					disposables.Add (itemView);
					above = Stack (itemView, above);
				}
			}
			cancelButton = new ThemedButton3 ();
			disposables.Add (cancelButton);
			above = Stack (cancelButton, above);
			ContentView.AddConstraint (NSLayoutConstraint.Create (above, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1, -10));
		}

		/// <summary>
		/// Puts the view 10 points under the one above it (or the top), centred across the window.
		/// </summary>
		private NSView Stack (NSView view, NSView above)
		{
			view.TranslatesAutoresizingMaskIntoConstraints = false;
			ContentView.AddSubview (view);
			ContentView.AddConstraints (new [] {
				NSLayoutConstraint.Create (view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, above ?? ContentView, above == null ? NSLayoutAttribute.Top : NSLayoutAttribute.Bottom, 1, 10),
				NSLayoutConstraint.Create (view, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.CenterX, 1, 0)
			});
			return view;
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing)
				disposables.Dispose ();
			base.Dispose (disposing);
		}
	}
}
