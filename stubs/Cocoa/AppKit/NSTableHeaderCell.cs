// Stand-in for the macOS framework type AppKit.NSTableHeaderCell, headless.
namespace AppKit
{
	public partial class NSTableHeaderCell : NSTextFieldCell
	{
	}
}
