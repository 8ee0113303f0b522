/*
 * Acts as the macOS application delegate for the serial decoding views app. Its constructor
 * registers an analytics environment and runs the bootstrap steps before any launch callback, so
 * those registrations finish before DidFinishLaunching resolves services from the same container.
 * At launch it builds an application menu with About and Quit, creates the main window controller
 * and reports the boot time. File-open requests that arrive before the controller exists are kept
 * for it to load; later ones go straight to the controller. Localization subscriptions from the
 * menu live in a shared disposable set that is released when the delegate is disposed.
 */
using System;
using AppKit;
using Foundation;

using Velbebex.Interfaces.Analytics;
using Velbebex.MVVM.Interfaces;
using Velbebex.Services.Analytics;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Dialogs;
using Velbebex.GarraRio.Dialogs;
using Velbebex.MVVM.DialogService;
using System.Reactive.Disposables;
using Velbebex.MVVM.Cocoa;

namespace SerialDecodingViews
{
	[Register ("AppDelegate")]
	public class AppDelegate : NSApplicationDelegate
	{
		/// <summary>
		/// Set once when the type's static fields are initialized; DidFinishLaunching subtracts it
		/// from the current time to get the boot duration.
		/// </summary>
		private static DateTime launchTime = DateTime.Now;
		private MainWindowController mainWindowController;
		/// <summary>
		/// Stays null unless OpenFile runs before launch finishes; a later pre-launch call
		/// overwrites an earlier one.
		/// </summary>
		private string launchFilePath;

		/// <summary>
		/// Holds the disposables that Localize returns for menu items.
		/// </summary>
		private readonly CompositeDisposable disposables;

		public AppDelegate() : base()
		{
			// Must exist before BuildMainMenu adds to it.
			disposables = new CompositeDisposable();
			VelbebexIoC.Default.Register<IEnvironment, AnalyticsEnvironment>().PreCreateInstance();
			Velbebex.ViewModels.Bootstrap.Begin();
			Velbebex.GarraRio.Bootstrap.CreateDeviceController();
			Bootstrapper.Initialize();
			Velbebex.Services.Bootstrap.RegisterTypes();
			Bootstrapper.RegisterServices();
			Velbebex.ViewModels.Bootstrap.RegisterModelTypes();
			Velbebex.ViewModels.Bootstrap.Initialise();
		}

		internal void ShowAlert(string messageText, string informativeText)
		{
			NSAlert nSAlert = new NSAlert()
			{
				MessageText = messageText,
				InformativeText = informativeText
			};
			nSAlert.AddButton("OK");
			nSAlert.RunModal();
		}

		private void BuildMainMenu(string processName)
		{
			NSMenuItem nSMenuItem1 = new NSMenuItem();
			NSMenu mainMenu = new NSMenu();
			VelbebexIoC ioc = VelbebexIoC.Default;
			// Create an Application menu
			Action aboutAction = null;
			NSMenu nSMenu1 = new NSMenu();
			IDialogService dialogService = ioc.Resolve<IDialogService>("VelbebexIoC.DefaultInstanceName");
			ISynchronizer synchronizer = ioc.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
			// The About action is created on the first click, cached in aboutAction and reused,
			// then run through the synchronizer's background invoke to show the dialog modally.
			NSMenuItem nSMenuItem2 = new NSMenuItem("About..", (object sender, EventArgs e) => synchronizer.InvokeInBackground(aboutAction ?? (aboutAction = () => dialogService.ShowModal(new AboutBoxViewModel(new AboutBoxModel()))), null));
			this.disposables.Add(nSMenuItem2.Localize("Toolbars.About.Label"));
			nSMenu1.AddItem(nSMenuItem2);
			nSMenu1.AddItem(NSMenuItem.SeparatorItem);
			// The title is built by joining the two parts, for example "Quit " plus "Foo" gives
			// "Quit Foo"; Command-Q triggers it.
			string[] str = new string[] { "Quit ", processName };
			NSMenuItem nSMenuItem = new NSMenuItem(string.Concat(str), "q", (object sender, EventArgs e) => NSApplication.SharedApplication.Terminate(mainMenu));
			this.disposables.Add(nSMenuItem.Localize("Toolbars.QuitLabel"));
			nSMenu1.AddItem(nSMenuItem);
			// The untitled first item carries the submenu, which macOS shows as the application
			// menu.
			nSMenuItem1.Submenu = nSMenu1;
			mainMenu.AddItem(nSMenuItem1);
			// Add the menu to the menu bar
			NSApplication.SharedApplication.MainMenu = mainMenu;
		}

		public override void DidFinishLaunching(NSNotification notification)
		{
			string str = NSProcessInfo.ProcessInfo.ProcessName;
			this.BuildMainMenu(str);
			// Any file received before launch is passed here; otherwise this is null.
			mainWindowController = new MainWindowController(this.launchFilePath);
			mainWindowController.MainWindowView.MakeKeyAndOrderFront(this);
			AnalyticsReporter.PostTimedEvent("ApplicationBootTime", DateTime.Now - AppDelegate.launchTime, "ApplicationLifeTime");
		}

		/// <summary>
		/// A file opened before the main window exists is kept for it to load at launch; after
		/// that, the window's controller loads it.
		/// </summary>
		public override bool OpenFile(NSApplication sender, string filename)
		{
			// Once the window exists, the result is whether the load succeeded, and the file type
			// is discarded.
			if (mainWindowController != null)
				return mainWindowController.TryLoadFile(filename, out _);
			// Returning true reports the file as accepted before it has actually been loaded.
			launchFilePath = filename;
			return true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
