// Stand-in for the macOS framework type AppKit.NSPrintInfo, headless: A4 paper with a 36-point imageable inset;
// turning it sideways swaps the paper's sides.
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSPrintInfo : NSObject
	{
		const int Inset = 36;
		static NSPrintInfo shared;
		NSPrintingOrientation orientation;

		public static NSPrintInfo SharedPrintInfo => shared ??= new NSPrintInfo ();

		public virtual CGSize PaperSize { get; set; } = new CGSize (595, 842);

		public virtual NSPrintingOrientation Orientation {
			get => orientation;
			set {
				if (value != orientation)
					PaperSize = new CGSize (PaperSize.Height, PaperSize.Width);
				orientation = value;
			}
		}

		public virtual CGRect ImageablePageBounds => new CGRect (Inset, Inset, PaperSize.Width - 2 * Inset, PaperSize.Height - 2 * Inset);

		public virtual nfloat TopMargin { get; set; }

		public virtual nfloat LeftMargin { get; set; }

		public virtual nfloat RightMargin { get; set; }

		public virtual nfloat BottomMargin { get; set; }
	}
}
