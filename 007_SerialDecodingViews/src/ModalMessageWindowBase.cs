/*
 * Base for document-modal message windows driven by a message view model. A subclass builds its
 * views and then calls BindFinishedState, which either closes at once if the model has already
 * finished or subscribes to HasFinished and lets the subclass bind its content. The _isClosing
 * flag makes acknowledgement and teardown happen at most once. Subscriptions are cleared on close
 * and disposed with the window.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;

namespace SerialDecodingViews
{
    public abstract partial class ModalMessageWindowBase : NSWindow
    {
        private new const NSWindowStyle StyleMask = NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.DocModal;
        protected readonly CompositeDisposable Subscriptions = new CompositeDisposable();
        private readonly Velbebex.ViewModels.Dialogs.MessageViewModelBase _messageViewModel;
        protected static ISynchronizer Synchronizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
        private bool _isClosing;
        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Subscriptions.Dispose();
            // Subscriptions are released before the native window itself is disposed.
            base.Dispose(disposing);
        }

        protected void BindFinishedState()
        {
            // An already-finished model closes the window without binding content, so BindContent
            // never runs in that case.
            if (_messageViewModel.HasFinished)
            {
                RequestClose(true);
                return;
            }

            Subscriptions.Add(_messageViewModel.AttachMethodUp(() => _messageViewModel.HasFinished, RequestClose));
            
            BindContent();
        }

        private void HandleClosing()
        {
            // RequestClose sets the same flag, so a close it started skips OnAcknowledge here.
            if (_isClosing) 
                return;
            _isClosing = true;
            OnAcknowledge();
            Subscriptions.Clear();
        }

        protected virtual void RequestClose(bool performClose)
        {
            if (performClose && !_isClosing)
            {
                _isClosing = true;
                PerformClose(null);
            }
        }

        protected abstract void BindContent();
        protected abstract void OnAcknowledge();

        private void AddWillCloseHandler(EventHandler handler)
        {
            WillClose += handler;
        }

        private void RemoveWillCloseHandler(EventHandler handler)
        {
            WillClose -= handler;
        }

        private void OnWillClose(EventPattern<object> args)
        {
            HandleClosing();
        }
    }
}
