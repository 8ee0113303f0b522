using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace SerialDecodingViews
{
    public partial class GuidedFlowWindow
    {
        /// <summary>
        /// The window as the dialog service makes it, from the view model alone: its controls and
        /// bindings share a new disposable set, and it uses the program's synchronizer and view
        /// locator. The footer starts showing Next or Finish as the first step needs. It closes
        /// when the flow is finished or cancelled, or when its view model is disposed.
        /// </summary>
        public GuidedFlowWindow(TabbedLightboxViewModel viewModel)
            : this(viewModel, new CompositeDisposable(), VelbebexIoC.Default.Resolve<ISynchronizer>(VelbebexIoC.DefaultInstanceName),
                   VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName))
        {
            _disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsClosed, closed =>
            {
                if (closed)
                    CloseOnce();
            }));
            // An owner that disposes the flow as soon as it ends may do so before this window
            // hears of it, so the window closes with the view model too.
            viewModel.ShouldDispose(Disposable.Create(CloseOnce));
            OnTabChanged(viewModel.IsLastTab);
        }

        private void CloseOnce()
        {
            if (IsVisible)
                Close();
        }
    }
}
