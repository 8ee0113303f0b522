using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Dialogs.File.RecentFiles;

namespace SerialDecodingViews
{
    public partial class RecentFilesWindow
    {
        /// <summary>
        /// Lays out and binds the recent files over their view model, and closes when it is done.
        /// </summary>
        public RecentFilesWindow(RecentFilesDialogViewModel viewModel)
            : base(new CGRect(0, 0, 0, 0), WindowStyle, NSBackingStore.Buffered, false)
        {
            this.viewModel = viewModel;
            disposables = new CompositeDisposable();
            viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
            BuildLayout();
            BindViewModel();
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsClosed, closed =>
            {
                if (closed)
                    Close();
            }));
        }
    }
}
