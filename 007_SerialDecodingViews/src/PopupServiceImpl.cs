/*
 * Shows and removes popup windows on macOS through AppKit. ShowPopup packs a view model into a
 * state object and, when no open popup has that view model's runtime type, schedules
 * RegisterAndShow in the background. That step creates the view through the view locator, builds
 * the popup on the main thread with a MacPopupWindowManager anchored to the main window's content
 * view, and records the view in OpenPopups by type until the manager reports close or dismiss.
 * ShowPopupWindow embeds a caller's view in a new PopupWindow, then sizes, positions and shows it;
 * PopDown undoes that. The main window is resolved lazily and cached, and its miniaturize
 * notifications are relayed to the two public events.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AppKit;
using Foundation;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.PopupService;

namespace SerialDecodingViews
{
    public class PopupServiceImpl : PopupServiceBase
    {
        /// <summary>
        /// Only PopupWindow instances are handled; any other IPopupWindow is ignored. The body is
        /// detached first so the caller's view is no longer a subview of the closing window and can
        /// be embedded again later.
        /// </summary>
        public override void PopDown(IPopupWindow popup)
        {
            PopupWindow popupWindow = popup as PopupWindow;
            if (popupWindow != null)
            {
                this.DetachBody(popupWindow);
                popupWindow.Close();
                // PopupWindow.Close marks the popup closed; the window itself is taken off the
                // screen here.
                popupWindow.OrderOut(null);
                // The controller reference is read before events are unsubscribed and is disposed
                // last, after the window is off screen; when no controller was assigned, nothing
                // is disposed.
                NSObject windowController = popupWindow.WindowController;
                popupWindow.UnsubscribeEvents();
                if (((windowController != null) ? 1 : 0) != 0)
                {
                    windowController.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns the shown window, or null when the base class cannot resolve a position for the
        /// requested size.
        /// </summary>
        public override IPopupWindow ShowPopupWindow(object body, IPopupSettings settings)
        {
            PopupWindow popupWindow = new PopupWindow(settings);
            // Reading the property makes the main window get resolved, cached and subscribed
            // before the popup is positioned against it.
            _ = this.PopupWindow;
            NSView nsview = popupWindow.Body as NSView;
            NSView nsview2 = body as NSView;
            // A view can have only one superview, so detaching first lets a body that is still
            // inside an earlier popup be moved into this one.
            if (nsview2 != null && nsview2.Superview != null)
            {
                nsview2.RemoveFromSuperview();
            }
            if (nsview != null && nsview2 != null)
            {
                nsview.AddSubview(nsview2);
                // Each edge is pinned with multiplier 1 and offset 0, so the embedded view exactly
                // fills the popup's body view.
                nsview.AddConstraints(new NSLayoutConstraint[]
                {
                    NSLayoutConstraint.Create(nsview2, NSLayoutAttribute.Left, NSLayoutRelation.Equal, nsview, NSLayoutAttribute.Left, 1f, 0f),
                    NSLayoutConstraint.Create(nsview2, NSLayoutAttribute.Right, NSLayoutRelation.Equal, nsview, NSLayoutAttribute.Right, 1f, 0f),
                    NSLayoutConstraint.Create(nsview2, NSLayoutAttribute.Top, NSLayoutRelation.Equal, nsview, NSLayoutAttribute.Top, 1f, 0f),
                    NSLayoutConstraint.Create(nsview2, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, nsview, NSLayoutAttribute.Bottom, 1f, 0f)
                });
            }
            IPopupWindow result;
            try
            {
                // The size starts from the new window; with UseParentWidth only the width is
                // replaced, e.g. a 250x120 window under a 400-wide parent becomes 400x120, and a
                // width constraint holds the body view at 400.
                PopupSizeValue popupSize = new PopupSizeValue(popupWindow);
                if (settings.UseParentWidth)
                {
                    int parentWidth = PopupServiceBase.GetParentWidth(settings);
                    popupSize = new PopupSizeValue(parentWidth, popupSize.Height);
                    nsview.AddConstraint(NSLayoutConstraint.Create(nsview, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, (float)parentWidth));
                }
                // The position depends on the final size, so it is computed only after the width
                // override; failure surfaces as PositionNotResolvable.
                Point point = base.ComputeNewPopupPosition(settings, popupSize);
                NSWindowController nswindowController = new NSWindowController(popupWindow);
                nswindowController.ShowWindow(popupWindow);
                // Storing the controller on the window is what lets PopDown find and dispose it.
                popupWindow.WindowController = nswindowController;
                popupWindow.MoveTo(point.X, point.Y);
                popupWindow.CaptureParentWindow();
                popupWindow.LockOff();
                if (settings.MustCloseToPopDown)
                {
                    // Raising the level to the popup-menu level keeps a popup that must be closed
                    // explicitly above ordinary windows.
                    popupWindow.Level = NSWindowLevel.PopUpMenu;
                }
                popupWindow.MakeKeyAndOrderFront(null);
                result = popupWindow;
            }
            catch (PositionNotResolvable)
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Removes only the first subview of the body view, which is the slot ShowPopupWindow fills
        /// with the caller's view.
        /// </summary>
        private void DetachBody(PopupWindow popupWindow)
        {
            NSView nsview = popupWindow.Body as NSView;
            if (nsview != null)
            {
                if (nsview.Subviews.Length != 0)
                {
                    NSView nsview2 = nsview.Subviews[0];
                    if (nsview2 != null)
                    {
                        nsview2.RemoveFromSuperview();
                    }
                }
            }
        }

        /// <summary>
        /// The getter returns the cached window, or resolves the main view and caches it; a null
        /// result leaves the cache empty, so the next read tries again. The setter only acts while
        /// nothing is cached, so the first non-null window wins and later assignments are ignored.
        /// Either path subscribes exactly when a window becomes cached.
        /// </summary>
        protected NSWindow PopupWindow
        {
            get
            {
                if (this.currentWindow != null)
                {
                    return this.currentWindow;
                }
                IViewLocator resolve = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
                this.currentWindow = resolve.MainView as NSWindow;
                if (this.currentWindow == null)
                {
                    return null;
                }
                this.SubscribeWindowEvents();
                return this.currentWindow;
            }
            set
            {
                if (this.currentWindow != null)
                {
                    return;
                }
                this.currentWindow = value;
                if (this.currentWindow == null)
                {
                    return;
                }
                this.SubscribeWindowEvents();
            }
        }

        /// <summary>
        /// Backed by willClose and raised from WillMiniaturize.
        /// </summary>
        public event Action WindowWillMiniaturize
        {
            add
            {
                Action action2;
                Action action = this.willClose;
                for (;;)
                {
                    Action action3 = action;
                    // Lock-free update: the combined delegate is written only if the field still
                    // holds the value that was read; otherwise the loop retries with the newer
                    // value, so concurrent subscribers are not lost.
                    action2 = Interlocked.CompareExchange<Action>(ref this.willClose, (Action)Delegate.Combine(action3, value), action3);
                    if (action2 == action3)
                    {
                        break;
                    }
                    action = action2;
                }
            }
            remove
            {
                Action action2;
                Action action = this.willClose;
                for (;;)
                {
                    Action action3 = action;
                    action2 = Interlocked.CompareExchange<Action>(ref this.willClose, (Action)Delegate.Remove(action3, value), action3);
                    if (action2 == action3)
                    {
                        break;
                    }
                    action = action2;
                }
            }
        }

        /// <summary>
        /// Same lock-free pattern, backed by willOpen and raised from DidDeminiaturize.
        /// </summary>
        public event Action WindowDidDeminiaturize
        {
            add
            {
                Action action2;
                Action action = this.willOpen;
                for (;;)
                {
                    Action action3 = action;
                    action2 = Interlocked.CompareExchange<Action>(ref this.willOpen, (Action)Delegate.Combine(action3, value), action3);
                    if (action2 == action3)
                    {
                        break;
                    }
                    action = action2;
                }
            }
            remove
            {
                Action action2;
                Action action = this.willOpen;
                for (;;)
                {
                    Action action3 = action;
                    action2 = Interlocked.CompareExchange<Action>(ref this.willOpen, (Action)Delegate.Remove(action3, value), action3);
                    if (action2 == action3)
                    {
                        break;
                    }
                    action = action2;
                }
            }
        }

        /// <summary>
        /// By the time this runs the window is already cached, so both handlers attach to that one
        /// window.
        /// </summary>
        protected virtual void SubscribeWindowEvents()
        {
            this.PopupWindow.WillMiniaturize += this.WillMiniaturize;
            this.PopupWindow.DidDeminiaturize += this.DidDeminiaturize;
        }

        /// <summary>
        /// A request for a view-model type already present in OpenPopups is dropped, and a relation
        /// of None is turned into TopLeft. The actual creation runs later in the background, so
        /// this method returns before the popup exists.
        /// </summary>
        public override void ShowPopup(ViewModelBase vm, IPopupSettings settings, PopupRelation popupRelation = PopupRelation.None)
        {
            PopupState popupState = new PopupState();
            popupState.ViewModel = vm;
            popupState.Settings = settings;
            popupState.Owner = this;
            popupState.Relation = popupRelation;
            if (!PopupServiceBase.OpenPopups.Any(popupState.MatchesViewModelType))
            {
                if (popupState.Relation == PopupRelation.None)
                {
                    popupState.Relation = PopupRelation.TopLeft;
                }
                PopupServiceImpl.synchronizer.InvokeInBackground(new Action(popupState.RegisterAndShow), "PopupService.ShowPopup");
            }
        }

        public PopupServiceImpl()
        {
        }

        /// <summary>
        /// Both services are resolved from the IoC container once, when the type is initialized.
        /// </summary>
        private static readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");

        private static readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

        private void WillMiniaturize(object sender, EventArgs e)
        {
            // Copying the delegate to a local keeps a concurrent unsubscribe from clearing it
            // between the null check and the call.
            Action action = this.willClose;
            if (((action != null) ? 1 : 0) == 0)
            {
                return;
            }
            action();
        }

        private void DidDeminiaturize(object sender, EventArgs e)
        {
            Action action = this.willOpen;
            if (((action != null) ? 1 : 0) == 0)
            {
                return;
            }
            action();
        }

        private NSWindow currentWindow;

        private Action willClose;

        private Action willOpen;

        /// <summary>
        /// Carries one ShowPopup request across the background and main-thread hops; Owner gives
        /// access to the main window used as the anchor.
        /// </summary>
        private sealed class PopupState
        {
            public ViewModelBase ViewModel;
            public IPopupSettings Settings;
            public PopupServiceImpl Owner;
            public PopupRelation Relation;
            public Action CloseHandler;

            /// <summary>
            /// Compares exact runtime types, so a derived view model does not match an entry keyed
            /// by its base type.
            /// </summary>
            internal bool MatchesViewModelType(KeyValuePair<Type, object> entry)
            {
                return entry.Key == this.ViewModel.GetType();
            }

            /// <summary>
            /// Runs in the background. A null view from the locator ends the request with nothing
            /// shown or registered. CreatePopup is queued to the main thread, and the view is
            /// recorded by type; TryAdd keeps an existing entry if the type is already present.
            /// </summary>
            internal void RegisterAndShow()
            {
                PopupPresenter popupPresenter = new PopupPresenter();
                popupPresenter.State = this;
                popupPresenter.View = PopupServiceImpl.viewLocator.CreateView(this.ViewModel.GetType(), new object[]
                {
                    this.ViewModel
                });
                if (popupPresenter.View == null)
                {
                    return;
                }
                PopupServiceImpl.synchronizer.InvokeOnMainThread(new Action(popupPresenter.CreatePopup));
                PopupServiceBase.OpenPopups.TryAdd(this.ViewModel.GetType(), popupPresenter.View);
            }

            /// <summary>
            /// Removes the entry for this view-model type whichever view is stored under it.
            /// </summary>
            internal void Unregister()
            {
                object view;
                PopupServiceBase.OpenPopups.TryRemove(this.ViewModel.GetType(), out view);
            }
        }

        private sealed class PopupPresenter
        {
            public object View;
            public PopupState State;
            public Func<object> ViewFactory;

            internal void CreatePopup()
            {
                // One position is used, anchored to the main window's content view, with the same
                // relation on both sides, e.g. TopLeft of the popup to TopLeft of the anchor.
                MacPopupSettings popupSettings = new MacPopupSettings(this.State.Settings);
                popupSettings.Positions = new List<IPopupPosition>
                {
                    new PopupPosition(new PopupParentAnchor(this.State.Owner.PopupWindow.ContentView), 0)
                    {
                        ParentRelation = this.State.Relation,
                        ChildRelation = this.State.Relation
                    }
                };
                // The factory and close handler are created on first use and stored, so later
                // calls reuse the same delegate instances.
                Func<object> func = this.ViewFactory;
                if (func == null)
                {
                    func = this.ViewFactory = new Func<object>(this.GetView);
                }
                MacPopupWindowManager popupWindowManager = new MacPopupWindowManager(popupSettings, func);
                Action closeHandler = this.State.CloseHandler;
                if (closeHandler == null)
                {
                    closeHandler = this.State.CloseHandler = new Action(this.State.Unregister);
                }
                // Hooking Unregister frees the type's slot in OpenPopups when the popup closes or
                // is dismissed, letting ShowPopup open that type again.
                popupWindowManager.ClosedOrDismissed += closeHandler;
                popupWindowManager.OnParentClick();
            }

            internal object GetView()
            {
                return this.View;
            }
        }
    }
}
