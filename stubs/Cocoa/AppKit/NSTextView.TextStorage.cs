// Stand-in for the macOS framework type AppKit.NSTextView, headless: image editing, background drawing and text storage. The text storage holds
// the view's current text and the attributes added to it until the text changes.
namespace AppKit
{
	public partial class NSTextView
	{
		NSTextStorage textStorage;

		public virtual bool AllowsImageEditing { get; set; }

		public virtual bool DrawsBackground { get; set; } = true;

		public virtual NSTextStorage TextStorage {
			get {
				if (textStorage == null || textStorage.Value != Value)
					textStorage = new NSTextStorage (Value);
				return textStorage;
			}
		}
	}
}
