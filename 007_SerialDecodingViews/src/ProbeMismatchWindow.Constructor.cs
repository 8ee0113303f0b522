using System;
using System.Reactive.Linq;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs.ProbeMismatch;

namespace SerialDecodingViews
{
    public partial class ProbeMismatchWindow
    {
        /// <summary>
        /// Lists the channels' expected and found probes and binds the buttons; closing the window
        /// cancels, and the window closes once the dialog has finished.
        /// </summary>
        public ProbeMismatchWindow(ProbeMismatchDialogViewModel viewModel)
            : base(new CGRect(0, 0, 0, 0), WindowStyle, NSBackingStore.Buffered, false)
        {
            _viewModel = viewModel;
            BuildContent();
            BindControls();
            _disposables.Add(Observable.FromEventPattern(AddWillCloseHandler, RemoveWillCloseHandler).Subscribe(ClosingHandler));
            _disposables.Add(viewModel.AttachMethodUp(() => viewModel.HasFinished, finished =>
            {
                if (finished)
                    Close();
            }));
        }
    }
}
