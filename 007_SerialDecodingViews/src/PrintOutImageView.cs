/*
 * Shows a print-out view model's graph as an AppKit image. Setup runs on the main thread only when
 * the view model is a PrintOutViewModel. It copies the graph's pixels into a CGImage sized to the
 * page bounds, replaces the previous image, and releases the temporary Core Graphics objects in
 * the background.
 */
using System;
using AppKit;
using CoreGraphics;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.ViewModels.Dialogs.Printing;
using Velbebex.MVVM.Base;
using System.Reactive.Disposables;


namespace SerialDecodingViews
{
	public class PrintOutImageView : NSImageView
	{
		private readonly PrintOutViewModel printOutViewModel;
		    private readonly ISynchronizer       synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
		    private readonly CompositeDisposable disposables  = new CompositeDisposable();

		    private SizeF pageBounds;

		    public PrintOutImageView(ViewModelBase viewModel)
		            {
		                // If the cast fails the field stays null and the constructor returns
		                // before scheduling Initialize, so the view shows no image.
		                printOutViewModel = viewModel as PrintOutViewModel;

		    if (printOutViewModel == null)
				            return;

		    synchronizer.InvokeOnMainThread(Initialize);
		        }

		public SizeF PageBounds
		    {
		        get => pageBounds;
		        set => pageBounds = value;
		    }


		private void Initialize()
		            {
		                TranslatesAutoresizingMaskIntoConstraints = false;
		                ImageScaling                              = NSImageScale.ProportionallyUpOrDown;

		    RenderGraph(printOutViewModel.Graph);
		        }


		private void RenderGraph(IImage graph)
		            {
		    var context = new RenderContext();
		    context.Image = graph;
		    if (context.Image == null)
				            return;

		    context.ColorSpace = CGColorSpace.CreateDeviceRGB();


		    context.DataProvider = new CGDataProvider(printOutViewModel.Graph.GetPixelData());

		    // Pixels are read as four 8-bit channels per pixel with premultiplied alpha last, so
		    // each row is Width * 4 bytes; a 100-pixel-wide graph needs 400 bytes per row.
		    var          cgImage = new CGImage(printOutViewModel.Graph.Width, printOutViewModel.Graph.Height, 8, 32, printOutViewModel.Graph.Width * 4, context.ColorSpace, CGBitmapFlags.ByteOrderDefault | CGBitmapFlags.PremultipliedLast, context.DataProvider, null, true, CGColorRenderingIntent.AbsoluteColorimetric);
		    // The NSImage size comes from the page bounds rather than the pixel count, so the
		    // bitmap is drawn at page dimensions.
		    NSImage nsImage = new NSImage(cgImage, new CGSize(printOutViewModel.PageBounds.Width, printOutViewModel.PageBounds.Height));

		    // The old image is disposed only after the new one is built.
		    var           oldImage   = Image;
		    if (oldImage != null)
		                oldImage.Dispose();

		    Image                          = nsImage;
		    // The data provider, color space and graph are released on a background thread only
		    // after the new image has been assigned.
		    synchronizer.InvokeInBackground(context.ReleaseResources, null);
		    PageBounds = printOutViewModel.PageBounds;
		}


		protected override void Dispose(bool disposing) 
		            {
		    if (disposing)
				                disposables.Dispose();

			    base.Dispose(disposing);
		        }

		private sealed class RenderContext
		{
			public CGDataProvider DataProvider;
			public CGColorSpace ColorSpace;
			public IImage Image;

			/// <summary>
			/// Disposes every object the render context holds.
			/// </summary>
			internal void ReleaseResources()
			            {
			                DataProvider.Dispose();
			                ColorSpace.Dispose();
			                ((IDisposable)Image).Dispose();
			            }
		}
	}
}
