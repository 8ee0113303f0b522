/*
 * Connects AppKit popup windows to the popup window manager base, routing window, key and button
 * events into its HandleDismissClick, HandleCloseClick, HandlePopOutClick and HandlePopInClick.
 * HookUpEvents and DisposeEvents attach and detach handlers for a window according to whether it
 * is transient. A transient popup is dismissed when it loses key status or when the main window
 * starts to minimise, unless it is popped out. Persistent or popped-out windows are instead hidden
 * on minimise and shown again on restore, through per-window delegates kept in two dictionaries.
 * The key events forward to the window most recently hooked up.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.Services.PopupService;

namespace SerialDecodingViews
{
	public class MacPopupWindowManager : PopupWindowManagerBase, IDisposable
	{
		private PopupWindow popupWindow;

		/// <summary>
		/// Subscriptions go to the window last passed to HookUpEvents; popupWindow is null until
		/// then, so subscribe only after a window is hooked up.
		/// </summary>
		public event System.Action<NSEvent> KeyDownEvent
		{
			add { popupWindow.KeyPressed += value; }
			remove { popupWindow.KeyPressed -= value; }
		}
		public event System.Action<NSEvent> KeyUpEvent
		{
			add { popupWindow.KeyReleased += value; }
			remove { popupWindow.KeyReleased -= value; }
		}

		readonly CompositeDisposable _disposables = new CompositeDisposable();
		Dictionary<IPopupWindow, Action> hideHandlers = new Dictionary<IPopupWindow, Action>();
		Dictionary<IPopupWindow, Action> showHandlers = new Dictionary<IPopupWindow, Action>();

		public MacPopupWindowManager(MacPopupSettings popupService, Func<object> viewFactory)
			: base(popupService, viewFactory)
		{
		}

		void OnPopOutRequested()
		{
			HandlePopOutClick();
		}

		protected override void HookUpEvents(IPopupWindow window, bool isTransient)
		{
			var win = window as PopupWindow;
			popupWindow = win;

			if (isTransient)
			{
				win.KeyResigned += OnWindowKeyResigned;
				win.Changed += OnPopOutRequested;

				// A popped-out transient window is not dismissed on minimise; it takes the hide
				// and show path below instead.
				if (State != PopupState.PoppedOut)
				{
					(PopupService as PopupServiceImpl).WindowWillMiniaturize += HandleDismissClick;
				}
			}
			else
			{
				win.Closed += OnWindowClosed;
			}

			// This condition mirrors the one in DisposeEvents, which looks the stored handlers up
			// by window.
			if (isTransient == false || State == PopupState.PoppedOut)
			{
				// Hide the popup while the main window is minimised and show it again on restore.
				hideHandlers[window] = () => HideWindow(win);
				// The lambdas are stored because a newly created lambda would not equal the
				// subscribed one and so could not be unsubscribed later.
				showHandlers[window] = () => ShowWindow(win);
				(PopupService as PopupServiceImpl).WindowWillMiniaturize += hideHandlers[window];
				(PopupService as PopupServiceImpl).WindowDidDeminiaturize += showHandlers[window];
			}
		}

		/// <summary>
		/// Reverses HookUpEvents for the same window and transient flag; removing an event handler
		/// that was never added has no effect.
		/// </summary>
		protected override void DisposeEvents(IPopupWindow window, bool isTransient)
		{
			var win = window as PopupWindow;

			if (isTransient)
			{
				win.KeyResigned -= OnWindowKeyResigned;
				win.Changed -= OnPopOutRequested;
				(PopupService as PopupServiceImpl).WindowWillMiniaturize -= HandleDismissClick;
			}
			else
			{
				win.Closed -= OnWindowClosed;
			}

			// The dictionary indexers expect HookUpEvents to have stored handlers for this window;
			// removing the entries stops the dictionaries from holding the window.
			if (isTransient == false || State == PopupState.PoppedOut)
			{
				(PopupService as PopupServiceImpl).WindowWillMiniaturize -= hideHandlers[window];
				(PopupService as PopupServiceImpl).WindowDidDeminiaturize -= showHandlers[window];
				hideHandlers.Remove(window);
				showHandlers.Remove(window);
			}
		}

		void HideWindow(PopupWindow someWindow)
		{
			someWindow.IsVisible = false;
		}

		void ShowWindow(PopupWindow someWindow)
		{
			someWindow.IsVisible = true;

			// After a restore, a popped-out window is raised to modal-panel level and made key so
			// it comes back in front.
			if (State == PopupState.PoppedOut)
			{
				someWindow.Level = NSWindowLevel.ModalPanel;
				someWindow.MakeKeyAndOrderFront(null);
			}
		}

		/// <summary>
		/// Builds a 25 by 25 themed icon button held at that size by width and height constraints;
		/// its clicks call HandlePopInClick.
		/// </summary>
		protected override object PopInButtonFactory()
		{
			var popInButtonView = new ThemedButton3
			{
				RoundedCornerRadius = (nfloat)IndicatorStyle.CornerRadiusSmall,
				BorderWidth = 0,
				IconName = "IconsImages.pop_down_alpha_16x16",
				Title = "",
				TranslatesAutoresizingMaskIntoConstraints = false,
				ImageSize = new CGSize(19, 19)
			};
			var size = 25;
			popInButtonView.AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(popInButtonView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, size),
				NSLayoutConstraint.Create(popInButtonView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, size)
			});
			popInButtonView.Clicked += OnPopInClicked;

			return popInButtonView;
		}

		/// <summary>
		/// Ignores null or any value that is not a ThemedButton3; otherwise unsubscribes and
		/// disposes the button's native object.
		/// </summary>
		protected override void DisposePopInButtonView(object popInButtonView)
		{
			var btn = popInButtonView as ThemedButton3;

			if (btn == null)
			{
				return;
			}

			((NSControl)btn).Activated -= OnPopInClicked;
			((NSObject)btn).Dispose();
		}

		void OnPopInClicked(object sender, System.EventArgs e)
		{
			HandlePopInClick();
		}

		public void OnParentClick()
		{
			base.HandleParentClick();
		}
		public void OnDismissClick()
		{
			base.HandleDismissClick();
		}
		public void OnCloseClick()
		{
			base.HandleCloseClick();
		}

		/// <summary>
		/// Handles a non-transient window's Closed event: notifies ClosedOrDismissed listeners
		/// before the base close handling runs.
		/// </summary>
		void OnWindowClosed()
		{
			if (ClosedOrDismissed != null)
			{
				ClosedOrDismissed();
			}
			HandleCloseClick();
		}

		/// <summary>
		/// When the popup loses key status, a popped-out popup takes focus back at modal-panel
		/// level; otherwise listeners are notified and the popup is dismissed.
		/// </summary>
		void OnWindowKeyResigned()
		{
			if (State == PopupState.PoppedOut)
			{
				var win = Window as PopupWindow;
				win.Level = NSWindowLevel.ModalPanel;
				win.MakeKeyAndOrderFront(null);
			}
			else
			{
				if (ClosedOrDismissed != null)
				{
					ClosedOrDismissed();
				}
				HandleDismissClick();
			}
		}

		public event Action<NSView> BodyViewChanged;

		/// <summary>
		/// Rather than disposing the body view, hands the outgoing NSView to BodyViewChanged
		/// subscribers; copying to eh keeps the null check and the call on the same delegate.
		/// </summary>
		protected override void DisposePopupBodyView(object popupBodyView)
		{
			var view = popupBodyView as NSView;

			if (view == null)
			{
				return;
			}

			var eh = BodyViewChanged;
			if (eh != null)
			{
				eh(view);
			}
		}

		/// <summary>
		/// Tracked disposables are released only when disposing is true, but base.Dispose runs in
		/// either case.
		/// </summary>
		protected void Dispose2(bool disposing)
		{
			if (disposing)
			{
				_disposables.Dispose();
			}

			base.Dispose();
		}
	}
}
