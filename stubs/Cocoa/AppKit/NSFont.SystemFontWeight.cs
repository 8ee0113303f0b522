// Stand-in for the macOS framework type AppKit.NSFont, headless: the weight is not kept, as nothing is drawn.
namespace AppKit
{
	public partial class NSFont
	{
		public static NSFont SystemFontOfSize (nfloat fontSize, nfloat weight)
		{
			return SystemFontOfSize (fontSize);
		}
	}
}
