/*
 * Creates and owns the app's single main window. The constructor builds a view model, asks the
 * view locator for the matching window and wires its closing to shutdown. It then hands the launch
 * file path to FileOpener.a. TryLoadFile handles files opened after the window exists.
 */
using System;
using AppKit;
using Foundation;
using CoreGraphics;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.MainWindow;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Helpers.Files;
using Velbebex.GarraRio.Reactive.SaveLoad;
using PPS;

namespace SerialDecodingViews
{
	[Register ("MainWindowController")]
	public class MainWindowController : NSWindowController
	{
		public MainWindow2 MainWindowView
		{
			get {
				// A direct cast, so a window of any other type throws here.
				return (MainWindow2)base.Window;
			}
		}

		public MainWindowController(IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public MainWindowController(NSCoder coder) : base(coder)
		{
		}

		/// <summary>
		/// Closing the window shuts down the view model bootstrap and then terminates the
		/// application.
		/// </summary>
		private void HandleWillClose(object sender, EventArgs e)
		{
			Velbebex.ViewModels.Bootstrap.ShutDown();
			NSApplication.SharedApplication.Terminate(this.Self);
		}

		public MainWindowController(string launchFilePath) : base("MainWindow")
		{
			MainWindowViewModel mainWindowViewModel;
			MainWindow2 window;
			CGRect cGRect = new CGRect(12, 12, 13, 6);
			NSWindowStyle style = NSWindowStyle.Closable | NSWindowStyle.Titled | NSWindowStyle.Resizable;
			mainWindowViewModel = new MainWindowViewModel();
			// The rectangle, style, backing store and flag are passed to the located view's
			// constructor after the view model.
			window = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName").CreateView(mainWindowViewModel.GetType(), new object[] { mainWindowViewModel, cGRect, style, NSBackingStore.Buffered, false }) as MainWindow2;
			base.Window = window;
			window.WillClose += new EventHandler(this.HandleWillClose);
			// The path goes in as a one-element array even when it is null.
			FileOpener.a(new string[] { launchFilePath }, mainWindowViewModel.SetupDialogs, Velbebex.GarraRio.Bootstrap.b().bt.jp);
			this.MainWindowView.AwakeFromNib();
		}

		public bool TryLoadFile(string path, out GarraRioFileType fileType)
		{
			// Loads the path with default load settings and returns success, passing the detected
			// file type out.
			return Velbebex.GarraRio.Bootstrap.b().bt.jp.eo.es(LoadFileSettings.CreateDefault(path), out fileType);
		}
	}
}
