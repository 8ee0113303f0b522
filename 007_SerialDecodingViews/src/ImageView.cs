/*
 * Draws a CGImage stretched to the view bounds with a chosen interpolation quality, and schedules
 * a redraw when a different image is assigned, hopping to the UI thread through the resolved
 * synchronizer when needed.
 */
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;

namespace SerialDecodingViews
{
	public class ImageView : NSView
	{

		private static readonly ISynchronizer Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
		CGInterpolationQuality interpolationQuality;
		CGImage image;

		public override void DrawRect(CGRect dirtyRect)
		{
			if (this.image == null) return;
			var context = NSGraphicsContext.CurrentContext.CGContext;
			// Quality is read at each draw, so changing InterpolationQuality alone takes effect
			// only at the next redraw.
			context.InterpolationQuality = this.InterpolationQuality;
			context.DrawImage(this.Bounds, this.image);
		}

		public CGInterpolationQuality InterpolationQuality
		{
			get { return this.interpolationQuality; }
			set { this.interpolationQuality = value; }
		}

		public CGImage Image
		{
			get { return this.image; }
			set
			{
				if (this.image == value) return;
				this.image = value;
				UpdateImage();
			}
		}

		void UpdateImage()
		{
			// A redraw already pending will pick up the new image, so the thread hop is skipped.
			if (NeedsDisplay) return;

			// Off the UI thread, the caller blocks until the main thread has set the flag.
			if (Synchronizer.IsOnUiThread())
				NeedsDisplay = true;
			else
				Synchronizer.InvokeOnMainThreadAsync(() => { NeedsDisplay = true; return 0; }).Wait();
		}

	}
}
