// Stand-in for the macOS framework type AppKit.INSWindowDelegate, headless: the protocol a window delegate implements.
namespace AppKit
{
	public partial interface INSWindowDelegate
	{
	}
}
