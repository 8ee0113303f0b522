using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.SaveFileProcess;

namespace SerialDecodingViews
{
    public partial class SaveFileWindow
    {
        /// <summary>
        /// Builds, lays out and binds the save window over its view model, and closes it when the
        /// view model is done. Upload is offered only when the view model has an upload control.
        /// </summary>
        public SaveFileWindow(SaveFileProcessViewModel viewModel)
            : base(new CGRect(0, 0, 0, 0), NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.DocModal, NSBackingStore.Buffered, false)
        {
            this.viewModel = viewModel;
            disposables = new CompositeDisposable();
            localizer ??= VelbebexIoC.Default.Resolve<Localizer>(VelbebexIoC.DefaultInstanceName);
            viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
            isUploadAvailable = viewModel.AutoControlVm != null;
            CreateControls();
            AddSubviews();
            ConstrainMainPanel();
            ConstrainComponentPanel();
            ConstrainPanels();
            InitializeBindings();
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsClosed, closed =>
            {
                if (closed)
                    Close();
            }));
        }
    }
}
