using System;
using System.Reactive.Disposables;
using CoreGraphics;
using AppKit;
using Foundation;
using ObjCRuntime;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Printing;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.EventPublishers;
using Velbebex.ViewModels.Dialogs.Printing;

namespace SerialDecodingViews
{
    /// <summary>
    /// Printing window, used to generate a print preview and invokes NSPrintOperation 
    /// </summary>
    public partial class PrintPreviewWindow : NSWindow
    {
        private const NSWindowStyle WindowStyle = NSWindowStyle.DocModal;
        private static readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");
        private readonly IViewLocator viewLocator;
        private readonly CompositeDisposable disposer = new CompositeDisposable();
        private readonly Velbebex.Common.Types.Events.IEventPublisher eventPublisher;
        private readonly PrintCallerViewModel viewModel;
        private NSScrollView scrollView;
        private NSView scrollViewDocumentView;
        private DataTableView<PrintOutViewModel> pagesView;
        private ItemViewDataSource<PrintOutViewModel> dataSource;
        private NSPrintInfo printInfo;

        private void CreateDocumentView()
        {
            scrollView = new NSScrollView();
            ContentView = scrollView;

            // Create our document view (aka the thing we put in the scrollview)
            scrollViewDocumentView = new NSView
            {
                TranslatesAutoresizingMaskIntoConstraints = false // Hand off control of autolayout to the scrollview
            };

            // Create our collection view of the print-outs
            pagesView = new DataTableView<PrintOutViewModel>(viewModel.PrintOut, null, false);

            // Keep hold of its data source
            dataSource = pagesView.DataSource as ItemViewDataSource<PrintOutViewModel>;
        }

        private void SetPaperOrientation()
        {
            // Tell the view model to flip the dimensions, and set our print info's to match
            viewModel.SetLandscape.Execute(null);
            // The view model swaps its dimensions while the print info only records the
            // orientation, so both must change together.
            printInfo.Orientation = NSPrintingOrientation.Landscape;
        }

        private void SetDrawArea()
        {
            // Get printer margins from print info
            viewModel.DrawArea = new RectangleF((float)printInfo.ImageablePageBounds.X, (float)printInfo.ImageablePageBounds.Bottom,
                (float)printInfo.ImageablePageBounds.Width, (float)printInfo.ImageablePageBounds.Height);

            // Set Page size to match paper size from print info
            viewModel.PageSize = new SizeF(
                (float)printInfo.PaperSize.Width, (float)printInfo.PaperSize.Height);
        }

        private void SetHeader()
        {
            var attributionImage = VelbebexIoC.Default.Resolve<Velbebex.Common.Types.Drawing.Interfaces.IImageFactory>("VelbebexIoC.DefaultInstanceName")
                                          .FromResourceId("CommonTerms.Logo.Print.Image");

            // The scaled render target is used only for the colour mix and is disposed at once;
            // the unscaled image goes into the header.
            using (var attributionImageScaled = VelbebexIoC.Default.Resolve<Velbebex.Common.Types.Drawing.Interfaces.IRenderTargetFactory>("VelbebexIoC.DefaultInstanceName")
                                                       .FromImage(attributionImage, new ScaleFactor()))
            {
                attributionImageScaled.MixColorsFromNative(null);
            }

            // Get the logo image that we'll print
            var logoImage = VelbebexIoC.Default.Resolve<Velbebex.Common.Types.Drawing.Interfaces.IImageFactory>("VelbebexIoC.DefaultInstanceName")
                                          .FromResourceId("CommonTerms.PrintLogo");

            viewModel.SetHeader.Execute(new PrintHeaderComponents(logoImage, attributionImage));
        }

        private void SetFooter()
        {
            var companyString = localizer.GetObject("CommonTerms.CompanyName") as string;
            var applicationName = localizer.GetObject("CommonTerms.ApplicationName") as string;
            var contactUrl = localizer.GetObject("CommonTerms.ContactURL") as string;
            var version = System.Reflection.Assembly.GetExecutingAssembly();
            var versionNumberString = string.Format(localizer.GetString("CommonTerms.VersionN"), version.GetName().Version);

            // The serial and variant are joined by a single space for the footer's device line.
            var deviceString = viewModel.DeviceSerial + " " + viewModel.DeviceVariant;

            viewModel.SetFooter.Execute(
                new PrintFooterComponents(viewModel.Timestamp, companyString, contactUrl, applicationName, versionNumberString, deviceString));
        }

        /// <summary>
        /// Sets up the print info from the generated pages and runs the print operation.
        /// </summary>
        private void PrintDocument()
        {
            // The document view is attached only now, after every page has been placed, so the
            // scroll view lays out the full stack of pages.
            scrollView.DocumentView = scrollViewDocumentView;
            scrollView.Display();

            // Set up our NSPrintInfo so it knows how we want to the draw the page
            printInfo.TopMargin = printInfo.PaperSize.Height - printInfo.ImageablePageBounds.Bottom;
            printInfo.LeftMargin = printInfo.ImageablePageBounds.X;
            // Right and top margins are the distance from the imageable rectangle's far edges
            // to the paper edges.
            printInfo.RightMargin = printInfo.PaperSize.Width - printInfo.ImageablePageBounds.Right;
            printInfo.BottomMargin = printInfo.ImageablePageBounds.Y;

            // Get size of a printed page
            var pageSize = GetPageSize();

            // Pages smaller than 200 points on either side, including the zero size returned when
            // no first page view exists, close the window without printing.
            if (pageSize.Width < 200 || pageSize.Height < 200)
            {
                ClosingRequested();
                return;
            }

            // Setup printInfo one last time
            printInfo.PaperSize = new CGSize(pageSize.Width + printInfo.LeftMargin + printInfo.RightMargin + 10,
                pageSize.Height + printInfo.TopMargin + printInfo.BottomMargin + 10);

            // Create the print operation
            using (var operation = NSPrintOperation.FromView(scrollViewDocumentView, printInfo))
            {
                using (var printDelegate = new PrintOperationDelegate())
                {
                    var mainView = viewLocator.MainView as NSWindow;

                    // Run the print operation as a sheet on the main window, reporting back to our delegate
                    const string methodSig = "printOperationDidRun:success:contextInfo:";
                    // The selector string must match the Export name on the delegate method, or
                    // the completion callback is never delivered and the modal loop below never
                    // stops.
                    operation.RunOperationModal(mainView, printDelegate, new Selector(methodSig), IntPtr.Zero);

                    // Block until the delegate stops the modal session
                    NSApplication.SharedApplication.RunModalForWindow(mainView);
                }
            }

            // The window closes and disposes itself whether or not printing succeeded.
            ClosingRequested();
        }

        private SizeF GetPageSize()
        {
            // Every page shares one size, so the first page view stands in for all of them; null
            // when no view exists yet.
            var sample = dataSource.GetViewAt(0) as PrintOutImageView;

            return sample?.PageBounds ?? new SizeF(0, 0);
        }

        /// <summary>
        /// Runs on every reload and prints only once the pages match both the expected count and
        /// the current paper size.
        /// </summary>
        private void PagesView_DataReloaded(object sender, EventArgs e)
        {
            var pageSize = GetPageSize();

            // Wait until the pages agree with the page count and the paper size
            if (pagesView.RowCount != viewModel.PageCount)
                return;

            // The generated pages are compared with the paper size exactly, so any rounding
            // difference in the float conversion keeps this handler waiting for another reload.
            if (pageSize != new SizeF((float)printInfo.PaperSize.Width, (float)printInfo.PaperSize.Height))
                return;

            // Put generated pages into the scroll view's document view
            var cnt = pagesView.RowCount;
            for (int i = 0; i < cnt; i++)
            {
                var current = dataSource.GetViewAt(i) as PrintOutImageView;
                // At the first and last index these lookups step outside the rows; the placement
                // relies on them coming back as null so the first page pins to the top and the
                // last to the bottom.
                var above = dataSource.GetViewAt(i - 1) as PrintOutImageView;
                var below = dataSource.GetViewAt(i + 1) as PrintOutImageView;

                PlacePage(above, current, below);
            }

            PrintDocument();
        }

        /// <summary>
        /// Stacks a page under the previous one and stretches it to the document view's width, so
        /// the pages form one vertical column.
        /// </summary>
        private void PlacePage(PrintOutImageView above, PrintOutImageView page, PrintOutImageView below)
        {
            // Stop the subview from trying to move itself around
            page.TranslatesAutoresizingMaskIntoConstraints = false;

            scrollViewDocumentView.AddSubview(page);

            // Set top/bottom constraints to the page above, or the content's top/bottom
            scrollViewDocumentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(page, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    above ?? scrollViewDocumentView, above != null ? NSLayoutAttribute.Bottom : NSLayoutAttribute.Top, 1, 0),

                // Set horizontal constraints as well
                NSLayoutConstraint.Create(page, NSLayoutAttribute.Left, NSLayoutRelation.Equal, scrollViewDocumentView,
                    NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(page, NSLayoutAttribute.Right, NSLayoutRelation.Equal, scrollViewDocumentView,
                    NSLayoutAttribute.Right, 1, 0),
            });

            // If it's the last one, pin it to the end of the document view
            if (below == null)
                scrollViewDocumentView.AddConstraint(NSLayoutConstraint.Create(page, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    scrollViewDocumentView, NSLayoutAttribute.Bottom, 1, 0));

            // Make sure the page is disposed along with this window
            disposer.Add(page);
        }

        /// <summary>
        /// Publishes the closing event before closing and disposing, so listeners hear about it
        /// while the window still exists.
        /// </summary>
        private void ClosingRequested()
        {
            eventPublisher.Publish(LightboxClosingEvent.CreateClosingEvent(default(Result)));
            Close();
            Dispose();
        }

        private void RegisterEvents() => pagesView.DataReloaded += PagesView_DataReloaded;

        private void UnregisterEvents() => pagesView.DataReloaded -= PagesView_DataReloaded;

        /// <summary>
        /// Called when disposing of a PrintWindow Instance.
        /// </summary>
        /// <param name="disposing">If set to <c>true</c> disposing.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The reload handler is detached before the page view is disposed so a late reload
                // cannot reach a disposed window.
                UnregisterEvents();
                pagesView.Dispose();
                disposer.Dispose();
            }

            base.Dispose(disposing);
        }

        // Receives the print operation's completion callback and records whether it succeeded.
        private class PrintOperationDelegate : NSObject
        {
            private bool printSucceeded;

            public bool Succeeded
            {
                get { return printSucceeded; }
                set { printSucceeded = value; }
            }

            /// <summary>
            /// Called when the print operation has finished.
            /// </summary>
            /// <param name="aPrintOperation">A print operation.</param>
            /// <param name="aSuccessFlag">If set to <c>true</c> a success flag.</param>
            /// <param name="aContextInfo">A context info.</param>
            [Export("printOperationDidRun:success:contextInfo:")]
            public void OnPrintOperationDidRun(nint aPrintOperation, bool aSuccessFlag, nint aContextInfo)
            {
                // Set the instance variables
                Succeeded = aSuccessFlag;

                // End the modal session started for the print sheet
                NSApplication.SharedApplication.StopModalWithCode(aSuccessFlag ? (nint)1 : (nint)0);
            }
        }
    }
}
