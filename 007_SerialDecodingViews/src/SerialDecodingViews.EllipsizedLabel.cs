/*
 * Shows text in an NSTextField sized to MaxWidth and MaxHeight by shrinking the font, breaking the
 * line at Separator, and optionally cutting characters. The caller's text stays in
 * defaultStringValue while the field displays the adjusted copy, and each change to the text, a
 * limit or the font size reruns AdjustStringContent on it. Fonts are rebuilt from the name
 * captured in the constructor.
 */
using System;

using AppKit;

using CoreGraphics;

using Velbebex.Helpers.Extensions;

namespace SerialDecodingViews {
	public class EllipsizedLabel : NSTextField {

		readonly string ellipsisAlert;
		
		nfloat defaultFontSize;
		readonly float ellipsisFontSize;
		
		string defaultStringValue;
		
		nfloat defaultMaxWidth;
		nfloat defaultMaxHeight;
		CGSize actualStringSize;
		
		bool showEllipsis;
		string lineBreakMultilineString;

		/// <summary>
		/// The text is shown in the font and shrunk, down to minimumFontSize, to fit.
		/// </summary>
		public EllipsizedLabel(NSFont font, float minimumFontSize) {
			ellipsisAlert = font.FontName;
			defaultFontSize = font.PointSize;
			ellipsisFontSize = minimumFontSize;
			defaultStringValue = string.Empty;
			Font = font;
		}

		public CGSize TextSize {
			get => actualStringSize;
			private set => actualStringSize = value;
		}
		public bool TruncateEnabled {
			get => showEllipsis;
			set => showEllipsis = value;
		}
		public string Separator {
			get => lineBreakMultilineString;
			set => lineBreakMultilineString = value;
		}

		public nfloat MaxWidth {
			get => defaultMaxWidth;
			set {
				if ( defaultMaxWidth.Equals(value) )
					return;

				if ( value <= 0 )
					return;

				// A value wider than the frame is clamped to it once the frame exceeds 14 points:
				// frame 100 and value 150 gives 100, frame 10 keeps 150.
				if ( value > Frame.Width && Frame.Width > 14 ) {
					defaultMaxWidth = Frame.Width;
				} else {
					defaultMaxWidth = value;
				}

				UpdateStringWithAdjustedContent(defaultStringValue);
			}
		}
		/// <summary>
		/// Null or empty text is not adjusted and leaves the displayed text unchanged.
		/// </summary>
		void UpdateStringWithAdjustedContent(string newValue) {
			if ( !string.IsNullOrEmpty(newValue) )
				base.StringValue = AdjustStringContent(newValue);
		}
		public nfloat MaxHeight {
			get => defaultMaxHeight;
			set {
				if ( defaultMaxHeight.Equals(value) )
					return;

				if ( value <= 0 )
					return;

				defaultMaxHeight = value;

				UpdateStringWithAdjustedContent(defaultStringValue);
			}
		}
		/// <summary>
		/// Only the point size is taken; the face stays the one named in the constructor.
		/// </summary>
		public void ApplyFont(NSFont newFont) {
			if ( defaultFontSize.Equals(newFont.PointSize) )
				return;

			defaultFontSize = newFont.PointSize;

			UpdateStringWithAdjustedContent(defaultStringValue);
		}

		public override string StringValue {
			get => base.StringValue;
			set {
				if ( defaultStringValue.Equals(value) )
					return;

				defaultStringValue = value;

				UpdateStringWithAdjustedContent(defaultStringValue);
			}
		}

		string AdjustStringContent(string s) {
			nfloat currentFontSize = default;
			NSStringAttributes tmpAttibutes = default;
			CGSize tmpStringSize = default;
			int numberOfLines = 1;

			currentFontSize = defaultFontSize;

			tmpAttibutes = new() {
				Font = NSFont.FromFontName(ellipsisAlert, currentFontSize)
			};

			tmpStringSize = NSStringDrawing.StringSize(s, tmpAttibutes);

			// Shrinks one point per pass while the text is too wide or tall and still above the
			// minimum; while a limit is zero, any measured text counts as too large.
			while ( ( tmpStringSize.Width > defaultMaxWidth || tmpStringSize.Height > defaultMaxHeight ) &&
					( currentFontSize > ellipsisFontSize ) ) {
				currentFontSize -= 1f;

				// Breaks are allowed only in multi-line mode, up to MaximumNumberOfLines, or 25
				// when that is 0.
				if ( !UsesSingleLineMode && ( numberOfLines <= ( MaximumNumberOfLines > 0 ? MaximumNumberOfLines : 25 ) ) ) {
					if ( !string.IsNullOrEmpty(Separator) && s.Contains(Separator) ) {
						var splitS = s.Split(new[] { Separator }, StringSplitOptions.RemoveEmptyEntries);

						if ( splitS.Length > 1 ) {
							// Keeps the first two pieces: "A/B" with separator "/" becomes "A/", a
							// newline, then "B", and the size returns to the default to be
							// measured afresh.
							s = $"{splitS[0]}{Separator}{Environment.NewLine}{splitS[1].Trim()}";
							currentFontSize = defaultFontSize;

							numberOfLines++;
						}
					}
				}

				tmpAttibutes.Font = NSFont.FromFontName(ellipsisAlert, currentFontSize);

				tmpStringSize = NSStringDrawing.StringSize(s, tmpAttibutes);
			}
			
			// WordWrapping cuts at Middle, TruncatingMiddle at End, any other mode at Begin.
			Velbebex.Helpers.Extensions.Ellipsis.EllipsisPosition beginOrEnd = LineBreakMode switch {
				NSLineBreakMode.WordWrapping => Velbebex.Helpers.Extensions.Ellipsis.EllipsisPosition.Middle,
				NSLineBreakMode.TruncatingMiddle => Velbebex.Helpers.Extensions.Ellipsis.EllipsisPosition.End,
				_ => Velbebex.Helpers.Extensions.Ellipsis.EllipsisPosition.Begin
			};
			
			// Cutting runs only on single-line text; each pass drops one character and re-measures
			// until it fits or is empty.
			if ( TruncateEnabled && numberOfLines == 1 ) {
				while ( s.Length > 0 && tmpStringSize.Width > defaultMaxWidth ) {
					s = s.RemoveCharsFromString(beginOrEnd, 1);

					tmpStringSize = NSStringDrawing.StringSize(s, tmpAttibutes);
				}
			}

			TextSize = tmpStringSize;

			Font = tmpAttibutes.Font;
			
			return s;
		}
	}
}
