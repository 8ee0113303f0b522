// Stand-in for the macOS framework type AppKit.NSTextField, headless: colours, line count and the field editor of a text field.
using Foundation;

namespace AppKit
{
	public partial class NSTextField
	{
		public virtual NSColor TextColor { get; set; }

		public virtual NSColor BackgroundColor { get; set; }

		public virtual nint MaximumNumberOfLines { get; set; }

		/// <summary>The editor of the field while it is being edited; null otherwise.</summary>
		public NSText CurrentEditor { get; private set; }

		/// <summary>Starts editing the field with all its text selected.</summary>
		public void SelectText (NSObject sender)
		{
			CurrentEditor ??= new NSTextView { Value = StringValue };
			CurrentEditor.SelectedRange = new NSRange (0, StringValue.Length);
		}
	}
}
