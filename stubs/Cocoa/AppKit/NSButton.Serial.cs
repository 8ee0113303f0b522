// Stand-in for the macOS framework type AppKit.NSButton, headless: the line mode is held.
namespace AppKit
{
	public partial class NSButton
	{
		public virtual bool UsesSingleLineMode { get; set; }
	}
}
