/*
 * Shows view-model dialogs on macOS by creating their views through the view locator and attaching
 * them to the main window. Non-modal windows become child windows, at most one per view model
 * type, and modal windows run a blocking AppKit modal loop that the caller waits on until the
 * window closes. Lightbox opening and closing events from the event publisher show a sheet or a
 * print preview modal and later end whichever is open, with two fields recording what to tear
 * down.
 */
using AppKit;
using CoreGraphics;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Interfaces.UI;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Dialogs;
using Velbebex.Common.Types.Events;
using System;
using Velbebex.ViewModels.Dialogs.Printing;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using Velbebex.Services.EventPublishers;

namespace SerialDecodingViews
{
    public class MacDialogService : DialogServiceBase
    {
        /// <summary>
        /// Static, so the one-window-per-type rule spans every instance; entries are removed when
        /// their window closes.
        /// </summary>
        private static ConcurrentDictionary<Type, NSWindow> _runningModalWindows = new ConcurrentDictionary<Type, NSWindow>();

        private NSWindow _lightBoxModal;

        private PrintPreviewWindow _lightboxLevelModal;

        public MacDialogService(IEventPublisher bf)
            : base(bf)
        {
            Disposables.Add(EventPublisher.GetEvent<LightboxOpeningEvent>().Subscribe(OnLightboxOpening));
            Disposables.Add(EventPublisher.GetEvent<LightboxClosingEvent>().Subscribe(OnLightboxClosing));
        }

        protected override void PlatformSpecificShow(Velbebex.MVVM.Base.ViewModelBase vm)
        {
            // A second show for a type whose window is still open is ignored rather than bringing
            // that window forward.
            if (_runningModalWindows.Any(x => x.Key == vm.GetType()))
                return;

            var view = ViewLocator.CreateView(vm.GetType(), vm) as NSWindow;
            if (view != null)
            {
                Synchronizer.InvokeOnMainThread(() =>
                {
                    SharedLightbox.AddChildWindow(view, NSWindowOrderingMode.Above);
                    view.WillClose += (s, e) => { NSWindow window; _runningModalWindows.TryRemove(vm.GetType(), out window); };
                    view.MakeKeyAndOrderFront(null);
                });
                _runningModalWindows.TryAdd(vm.GetType(), view);
            }
        }

        protected override Velbebex.MVVM.DialogService.Result PlatformSpecificShowModal(ViewModelBase vm)
        {
            var view = ViewLocator.CreateView(vm.GetType(), vm) as object;
            // Blocks until the main-thread work finishes, so the result below is OK whether the
            // dialog was shown, skipped or dismissed.
            RunOnMain(vm, view);

            return Velbebex.MVVM.DialogService.Result.OK;
        }

        protected void OnLightboxOpening(LightboxOpeningEvent res)
        {
            // Queued, so the main window hears of the opening before the print preview's modal loop starts.
            Synchronizer.MainScheduler.Schedule(() =>
            {
                var view = ViewLocator.CreateView(res.DialogViewModel.GetType(), res.DialogViewModel);
                // Print caller view models get a print preview window in its own modal loop; every
                // other dialog becomes a sheet on the main window.
                if (res.DialogViewModel as PrintCallerViewModel == null)
                {
                    _lightBoxModal = (NSWindow)view;
                    NSApplication.SharedApplication.BeginSheet(_lightBoxModal, SharedLightbox);
                }
                else
                {
                    _lightboxLevelModal = (PrintPreviewWindow)view;
                    NSApplication.SharedApplication.RunModalForWindow(_lightboxLevelModal);
                }
            });
        }

        protected void OnLightboxClosing(LightboxClosingEvent res)
        {
            // Nothing to close when neither a sheet nor a preview is recorded, so extra closing
            // events are ignored.
            if (_lightboxLevelModal == null && _lightBoxModal == null)
                return;
            Synchronizer.InvokeOnMainThread(() => { CloseLightboxModal(); });
        }

        private void RunOnMain(ViewModelBase vm, object newView)
        {
            Synchronizer.InvokeOnMainThreadAsync(() =>
            {
                // Views that are neither windows nor file dialogs are created but not shown.
                switch (newView)
                {
                    case NSWindow window:
                        RunModalOnMain(vm, window);
                        break;
                    case IFileDialog dialog:
                        dialog.ShowDialog(SharedLightbox);
                        break;
                }
                return newView;
            }).Wait();
        }

        private void RunModalOnMain(ViewModelBase vm, NSWindow view)
        {
            // A view model already disposed or a message already finished is not shown, and the
            // caller's wait ends at once.
            if (vm.IsDisposed)
                return;

            if (vm is MessageViewModelBase msgVM && msgVM.HasFinished)
                return;

            // Subscribed before the modal loop starts, since RunModalForWindow does not return
            // until ViewOnWillClose calls StopModal.
            view.WillClose += ViewOnWillClose;

            NSApplication.SharedApplication.RunModalForWindow(view);
        }

        private void ViewOnWillClose(object sender, EventArgs e)
        {
            NSApplication.SharedApplication.StopModal();

            var window = sender as NSWindow;
            if (window == null)
                return;

            // Unsubscribing keeps this handler from firing again for the same window.
            window.WillClose -= ViewOnWillClose;
        }

        private MainWindow2 SharedLightbox
        {
            // Null when the main view is not a MainWindow2.
            get { return ViewLocator.MainView as MainWindow2; }
        }

        private void CloseLightboxModal()
        {
            if (_lightboxLevelModal != null)
            {
                NSApplication sharedApp = NSApplication.SharedApplication;
                sharedApp.StopModal();
                _lightboxLevelModal = null;
            }

            if (_lightBoxModal != null)
            {
                // The sheet is closed, ended and disposed, then the field is cleared so a later
                // closing event returns early.
                _lightBoxModal.Close();
                NSApplication.SharedApplication.EndSheet(_lightBoxModal);
                _lightBoxModal.Dispose();

                _lightBoxModal = null;
            }
        }
    }
}
