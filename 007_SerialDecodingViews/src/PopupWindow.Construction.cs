/*
 * Assembles a popup window. Its services come from the IoC container. The title bar, body and
 * pop-out toolbar are stacked in the content view, and the settings set the window's flags.
 * Requests from the title bar's events are routed to the window's own methods. Alternative
 * constraint sets for the minimised and toolbar layouts are created here but not added.
 * Notifications from ContentWindow are observed through the default notification center.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.Interfaces.UI.UIMessages;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.PopupService;

namespace SerialDecodingViews
{
	public partial class PopupWindow
	{
		/// <summary>
		/// A popup window with a title bar above its body and the pop-out toolbar below it, set up
		/// as the settings say; it follows the main window into and out of full screen and keeps to
		/// its parent's ordering.
		/// </summary>
		public PopupWindow(Guid id, IPopupSettings settings)
		{
			guid = id;
			PopupSettings = settings;
			Identifiers = new PopupIdentifiers(id, tag);
			disposables = new CompositeDisposable();
			synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName);
			popupService = VelbebexIoC.Default.Resolve<IPopupService>(VelbebexIoC.DefaultInstanceName);
			// Only a popup that asks for confirmation needs the message service.
			if (canConfirm)
			{
				messageService = VelbebexIoC.Default.Resolve<IMessageService>(VelbebexIoC.DefaultInstanceName);
			}

			// Uses the parameterless title bar, so the window takes its requests from the bar's
			// events below rather than from its callbacks.
			content = new PopupContent();
			body = new PopupView { TranslatesAutoresizingMaskIntoConstraints = false };
			buttonView = new PopUpButtonView { TranslatesAutoresizingMaskIntoConstraints = false };
			ContentView.AddSubview(content);
			ContentView.AddSubview(body);
			ContentView.AddSubview(buttonView);
			// The title bar spans the top edge and the body hangs below it, both edge to edge. The
			// toolbar is stretched across too, but its vertical place comes from one of the two
			// sets below.
			ContentView.AddConstraints(
				NSLayoutConstraint.Create(content, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(content, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(content, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(body, NSLayoutAttribute.Top, NSLayoutRelation.Equal, content, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(body, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(body, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(buttonView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(buttonView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1, 0));
			// A minimised popup keeps only its title bar: the body shrinks to nothing.
			dockConstraintShow = NSLayoutConstraint.Create(body, NSLayoutAttribute.Height, NSLayoutRelation.GreaterThanOrEqual, 1, 0);
			dockConstraintHide = NSLayoutConstraint.Create(body, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 0);
			// With the toolbar, it sits under the body and reaches the bottom; without it, the
			// body reaches the bottom itself. Neither set is added to the content view here.
			toolbarConstraints = new[]
			{
				NSLayoutConstraint.Create(buttonView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, body, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(buttonView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1, 0)
			};
			noToolbarConstraints = new[]
			{
				NSLayoutConstraint.Create(body, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1, 0)
			};

			// CanClose, CanSelect and CanGrab are switched on unconditionally; the other flags
			// come from the settings.
			CanClose = true;
			ClosePopsDown = settings.ClosePopsDown;
			CanSelect = true;
			CanGrab = true;
			CanLock = settings.CanLock;
			CanMinimize = settings.CanMaximize;
			isToolbarEnabled = settings.CanPopOut;
			HasTitleBar = settings.HasTitleBar;

			// Each title bar request maps to one window method; Resized carries the drag offset,
			// with y downwards, to moveBy.
			content.LockOnRequested += LockOn;
			content.LockOffRequested += LockOff;
			content.Resized += moveBy;
			content.Grabbed += grab;
			content.Released += release;
			content.MinimizeRequested += Minimize;
			content.RestoreRequested += Restore;
			content.CloseRequested += Close;
			buttonView.Clicked += raiseChanged;
			// A close arriving through the window delegate reaches closeRequested.
			Delegate = new MainWindowDelegate();
			(Delegate as MainWindowDelegate).CloseRequested += closeRequested;
			// The full-screen handlers are attached only when a ContentWindow exists at
			// construction.
			if (ContentWindow != null)
			{
				ContentWindow.WillEnterFullScreen += enteringFullScreen;
				ContentWindow.WillExitFullScreen += exitingFullScreen;
			}
			// ContentWindow is the sender filter; if it is null, these observers receive the
			// notifications from every window. The returned observer tokens are kept in fields.
			willOrderObserver = NSNotificationCenter.DefaultCenter.AddObserver(new NSString("NSWindowWillMiniaturizeNotification"), parentWillOrder, ContentWindow);
			didOrderObserver = NSNotificationCenter.DefaultCenter.AddObserver(new NSString("NSWindowDidBecomeMainNotification"), parentOrderChanged, ContentWindow);
		}
	}
}
