// Stand-in for the macOS framework type Foundation.NSString, headless: measured as the text stand-in measures text.
using AppKit;
using CoreGraphics;

namespace Foundation
{
	public partial class NSString
	{
		public CGSize StringSize (NSStringAttributes attributes)
		{
			return value.StringSize (attributes);
		}
	}
}
