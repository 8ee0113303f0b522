// Stand-in for the macOS framework type AppKit.NSTextField, headless: the members the dialogs call.
namespace AppKit
{
	public partial class NSTextField
	{
		public virtual string PlaceholderString { get; set; }
	}
}
