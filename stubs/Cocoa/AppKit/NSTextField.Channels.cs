// Stand-in for the macOS framework type AppKit.NSTextField, headless: the members the channel views call.
namespace AppKit
{
	public partial class NSTextField
	{
		/// <summary>
		/// The text shown while the field is empty.
		/// </summary>
		public virtual string PlaceholderString { get; set; }
	}
}
