// Stand-in for the macOS framework type AppKit.NSTextField, headless: the placeholder is held, nothing is drawn.
namespace AppKit
{
	public partial class NSTextField
	{
		public virtual string PlaceholderString { get; set; }
	}
}
