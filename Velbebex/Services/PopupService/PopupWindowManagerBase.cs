using System;
using Velbebex.MVVM.IoC;

namespace Velbebex.Services.PopupService
{
    /// <summary>
    /// Shows and hides one popup for its parent: a parent click shows it (or dismisses it when it
    /// is shown), a popped-out popup stays until it is closed or popped back in.
    /// </summary>
    public abstract class PopupWindowManagerBase : IDisposable
    {
        private readonly IPopupSettings settings;
        private readonly Func<object> viewFactory;
        private object body;
        private object popInButton;

        /// <summary>
        /// Called when the popup closes or is dismissed.
        /// </summary>
        public Action ClosedOrDismissed;

        protected PopupWindowManagerBase(IPopupSettings settings, Func<object> viewFactory)
        {
            this.settings = settings;
            this.viewFactory = viewFactory;
            // Resolved once, by the default instance name.
            PopupService = VelbebexIoC.Default.Resolve<IPopupService>(VelbebexIoC.DefaultInstanceName);
        }

        public IPopupService PopupService { get; }

        public PopupState State { get; private set; }

        public IPopupWindow Window { get; private set; }

        protected void HandleParentClick()
        {
            // A click on the parent of a shown popup dismisses it.
            if (State == PopupState.Shown)
            {
                HandleDismissClick();
                return;
            }
            // A popped-out popup ignores parent clicks until closed or popped in.
            if (State == PopupState.PoppedOut)
                return;
            body = viewFactory();
            var window = PopupService.ShowPopupWindow(body, settings);
            // No placement fitted: the body made for it is disposed and the state stays hidden.
            if (window == null)
            {
                DisposePopupBodyView(body);
                body = null;
                return;
            }
            Window = window;
            State = PopupState.Shown;
            // Shown popups hook their transient events; popped-out ones hook the others.
            HookUpEvents(window, true);
        }

        protected void HandleDismissClick()
        {
            Hide();
        }

        protected void HandleCloseClick()
        {
            Hide();
        }

        protected void HandlePopOutClick()
        {
            if (State != PopupState.Shown)
                return;
            // Transient events come off before the popped-out ones go on, so only one set is
            // hooked at a time.
            DisposeEvents(Window, true);
            State = PopupState.PoppedOut;
            popInButton = PopInButtonFactory();
            HookUpEvents(Window, false);
        }

        protected void HandlePopInClick()
        {
            if (State != PopupState.PoppedOut)
                return;
            // Reverses pop-out in the opposite order: its events and button go before the
            // transient events return.
            DisposeEvents(Window, false);
            DisposePopInButton();
            State = PopupState.Shown;
            HookUpEvents(Window, true);
        }

        private void Hide()
        {
            var window = Window;
            if (window == null)
                return;
            // Unhooks the same set the state hooked: transient unless popped out.
            DisposeEvents(window, State != PopupState.PoppedOut);
            DisposePopInButton();
            // Window and state are cleared before PopDown, so a Hide reached again while it runs
            // finds no window and returns.
            Window = null;
            State = PopupState.Hidden;
            PopupService.PopDown(window);
            // The body is disposed only after the window is down.
            DisposePopupBodyView(body);
            body = null;
        }

        private void DisposePopInButton()
        {
            if (popInButton == null)
                return;
            DisposePopInButtonView(popInButton);
            popInButton = null;
        }

        protected abstract void HookUpEvents(IPopupWindow window, bool isTransient);

        protected abstract void DisposeEvents(IPopupWindow window, bool isTransient);

        protected abstract object PopInButtonFactory();

        protected abstract void DisposePopInButtonView(object popInButtonView);

        protected abstract void DisposePopupBodyView(object popupBodyView);

        public void Dispose()
        {
            // Hide with no window does nothing, so repeated Dispose calls are harmless.
            Hide();
        }
    }
}
