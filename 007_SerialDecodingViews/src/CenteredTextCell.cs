/*
 * Text field cell that draws its attributed string 5 points in from each side, moved down by the
 * spare height divided by a table constant.
 */
using System;
using AppKit;
using CoreGraphics;

namespace SerialDecodingViews
{
	internal sealed class CenteredTextCell : NSTextFieldCell
	{
		public override CGRect TitleRectForBounds (CGRect theRect)
		{
			var oeSize = this.AttributedStringValue.Size;
			var newRect = base.TitleRectForBounds(theRect);
			newRect.X = theRect.X + 5;
			// Subtracts the 5-point left inset plus a 5-point right margin from the base width, so
			// the width shrinks by 10 overall.
			newRect.Width -= newRect.X - theRect.X + 5;
			newRect.Y = theRect.Y + (theRect.Size.Height - oeSize.Height) / (nfloat)ConstantTable.c (10);

			return newRect;
		}

		public override void DrawInteriorWithFrame (CGRect cellFrame, NSView inView)
		{
			var titleRect = this.TitleRectForBounds(cellFrame);

			this.AttributedStringValue.DrawInRect(titleRect);
		}

	}

}
