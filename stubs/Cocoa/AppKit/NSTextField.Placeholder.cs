// Stand-in for the macOS framework type AppKit.NSTextField, headless: the text shown while the field is empty.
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
