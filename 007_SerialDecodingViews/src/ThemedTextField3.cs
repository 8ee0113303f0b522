/*
 * Text field that keeps its own string, font and colours and paints the string itself. Setting
 * StringValue marks the view for redisplay, and DrawRect recomputes the text origin from the
 * bounds, alignment and measured size before drawing with the view's attribute set.
 * ForegroundColor and Theme both feed ApplyColors, which pushes the stored text and background
 * colours to the base control.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
	public class ThemedTextField3 : NSTextField
	{
		private NSString text = new NSString(string.Empty);
		private NSStringAttributes attributes = new NSStringAttributes();
		private CGPoint textOrigin;
		private NSColor foregroundColor;
		private NSColor foregroundHighlightColor;
		private ThemeArgs theme;
		private NSColor backgroundColor;
		private NSFont font;

		public NSColor ForegroundColor
		{
			get
			{
				return foregroundColor;
			}
			set
			{
				foregroundColor = value;
				attributes.ForegroundColor = value;
				ApplyColors();
			}
		}

		public NSColor ForegroundHighlightColor
		{
			get
			{
				return foregroundHighlightColor;
			}
			set
			{
				foregroundHighlightColor = value;
			}
		}

		public ThemeArgs Theme
		{
			get
			{
				return theme;
			}
			set
			{
				theme = value;
				backgroundColor = ThemeColorExtensions.ToNSColor(theme);
				ApplyColors();
			}
		}

		public override NSFont Font
		{
			get
			{
				return font;
			}
			set
			{
				font = value;
				// Measuring and drawing use the attributes, so this keeps them in step with the
				// font.
				attributes.Font = font;
			}
		}

		public override string StringValue
		{
			get
			{
				return text.ToString();
			}
			set
			{
				if (text.Equals(value))
				{
					return;
				}
				text = new NSString(value);
				SetNeedsDisplay();
			}
		}

		private void UpdateTextOrigin(CGRect bounds)
		{
			int padding = 2;
			// The area is inset by 2 on each side. With bounds 100x24 and text 40x14, the area
			// bottom is 22, so y = 8, and the origin y is 4 after halving; right alignment gives x
			// = 2 + 96 - 40 = 58 and center gives x = 2 + 56 / 2 = 30.
			CGSize textSize = NSStringDrawing.StringSize(StringValue, attributes);
			CGRect area = new CGRect(bounds.X + (nfloat)padding, bounds.Y + (nfloat)padding, bounds.Width - (nfloat)(2 * padding), bounds.Height - (nfloat)(2 * padding));
			nfloat y = area.Bottom - textSize.Height;
			if (y < (nfloat)0)
			{
				y = (nfloat)0;
			}
			nfloat x = area.X;
			NSTextAlignment alignment = Alignment;
			if (alignment == NSTextAlignment.Right)
			{
				x = area.X + area.Width - textSize.Width;
			}
			else if (alignment == NSTextAlignment.Center)
			{
				x = area.X + (area.Width - textSize.Width) / (nfloat)2;
			}
			textOrigin = new CGPoint(x, y / (nfloat)2);
		}

		public override void DrawRect(CGRect dirtyRect)
		{
			// The origin is computed from the view bounds, so a partial redraw places text
			// at the same position as a full one.
			UpdateTextOrigin(Bounds);
			if (!string.IsNullOrEmpty((string)text))
			{
				text.DrawAtPoint(textOrigin, attributes);
			}
		}

		private void ApplyColors()
		{
			base.TextColor = foregroundColor;
			base.BackgroundColor = backgroundColor;
		}
	}
}
