using AppKit;
using CoreGraphics;
using Velbebex.Common.Types.Events;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Dialogs.Printing;

namespace SerialDecodingViews
{
    public partial class PrintPreviewWindow
    {
        /// <summary>
        /// Lays the print view model's pages out for the shared print info, turned sideways, and
        /// gives the view model the drawing area, header and footer; the pages it then makes are
        /// printed as they arrive (PagesView_DataReloaded).
        /// </summary>
        public PrintPreviewWindow(PrintCallerViewModel viewModel)
            : base(new CGRect(0, 0, 0, 0), WindowStyle, NSBackingStore.Buffered, false)
        {
            this.viewModel = viewModel;
            viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>(VelbebexIoC.DefaultInstanceName);
            eventPublisher = VelbebexIoC.Default.Resolve<IEventPublisher>(VelbebexIoC.DefaultInstanceName);
            printInfo = NSPrintInfo.SharedPrintInfo;
            CreateDocumentView();
            RegisterEvents();
            SetPaperOrientation();
            SetDrawArea();
            SetHeader();
            SetFooter();
        }
    }
}
