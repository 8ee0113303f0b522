// Stand-in for the macOS framework type AppKit.NSCell, headless: its value, font and state, and the sizing and drawing hooks a cell overrides.
using CoreGraphics;
using Foundation;

namespace AppKit
{
	public partial class NSCell
	{
		public virtual string StringValue { get; set; } = string.Empty;

		public virtual NSAttributedString AttributedStringValue {
			get => new NSAttributedString (StringValue);
			set => StringValue = value?.Value ?? string.Empty;
		}

		public virtual NSFont Font { get; set; }

		public virtual NSCellStateValue State { get; set; }

		/// <summary>The text's measured size, as the text stand-in measures it.</summary>
		public virtual CGSize CellSizeForBounds (CGRect bounds)
		{
			return StringValue.StringSize (new NSStringAttributes { Font = Font });
		}

		public virtual CGRect DrawingRectForBounds (CGRect theRect)
		{
			return theRect;
		}

		public virtual CGRect TitleRectForBounds (CGRect theRect)
		{
			return theRect;
		}

		public virtual void DrawWithFrame (CGRect cellFrame, NSView inView)
		{
			DrawInteriorWithFrame (cellFrame, inView);
		}

		public virtual void DrawInteriorWithFrame (CGRect cellFrame, NSView inView)
		{
		}
	}
}
