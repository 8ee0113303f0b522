// Stand-in for the macOS framework type AppKit.NSTextContainer, headless: the line limit and padding are stored.
namespace AppKit
{
	public partial class NSTextContainer
	{
		public virtual nuint MaximumNumberOfLines { get; set; }

		public virtual nfloat LineFragmentPadding { get; set; }
	}
}
