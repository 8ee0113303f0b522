using System;
using System.Reactive.Linq;
using AppKit;
using CoreGraphics;
using Velbebex.ViewModels.Dialogs;

namespace SerialDecodingViews
{
    public abstract partial class ModalMessageWindowBase
    {
        /// <summary>
        /// A titled, closable dialog over the message's view model; closing it, by any path,
        /// acknowledges the message once.
        /// </summary>
        protected ModalMessageWindowBase(MessageViewModelBase messageViewModel, CGRect contentRect)
            : base(contentRect, StyleMask, NSBackingStore.Buffered, false)
        {
            _messageViewModel = messageViewModel;
            Subscriptions.Add(Observable.FromEventPattern<EventHandler, EventArgs>(AddWillCloseHandler, RemoveWillCloseHandler)
                .Subscribe(e => OnWillClose(new System.Reactive.EventPattern<object>(e.Sender, e.EventArgs))));
        }
    }
}
