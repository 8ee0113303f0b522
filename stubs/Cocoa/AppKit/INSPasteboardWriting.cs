// Stand-in for the macOS framework type AppKit.INSPasteboardWriting, headless: what can be written to a pasteboard.
namespace AppKit
{
	public partial interface INSPasteboardWriting
	{
	}
}
