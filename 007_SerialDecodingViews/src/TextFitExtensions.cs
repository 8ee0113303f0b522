using System;
using System.Collections.Generic;
using System.Text;
using AppKit;
using CoreGraphics;
using Velbebex.Helpers.Extensions.Ellipsis;
using Velbebex.Services.Definitions;
using static Velbebex.Helpers.Extensions.StringExtension;
namespace SerialDecodingViews
{
    public static class TextFitExtensions
    {
        /// <summary>
        /// Returns a <see langword="string"/> that contains wrapped text as set by the params
        /// </summary>
        /// <param name="input">The string to wrap</param>
        /// <param name="font">The <see cref="NSFont"/> instance to use when measuring text width</param>
        /// <param name="maxWidth">The max width of the text in the <see langword="string"/></param>
        /// <returns>Wrapped string</returns>
        public static String WordWrap(this String input, NSFont font, nfloat maxWidth)
        {
            if (string.IsNullOrWhiteSpace(input))
                return string.Empty;
            var attribute = new NSStringAttributes
            {
                Font = font
            };
            // Split() with no arguments splits on any whitespace, so runs of spaces yield empty
            // words that each still add a measured space.
            var words = input.Split();
            var lines = "";
            var newLines = new List<string>();
            var lineWidth = default(nfloat);
            var currentLine = "";
            CGSize size;
            for (var i = 0; i < words.Length; i++)
            {
                var wordWithSpace = words[i];
                // lineWidth is zero only at the very start, so the first word gets no leading
                // space; after a break lineWidth is the new word's width, so later words do get
                // one.
                if (lineWidth > 0)
                    wordWithSpace = " " + wordWithSpace;
                size = wordWithSpace.StringSize(attribute);
                var width = size.Width;
                // The break happens on >=, so a line exactly maxWidth wide is wrapped. A single
                // word wider than maxWidth is never split and stays on its own line.
                if (currentLine.Length > 0 && lineWidth + width >= maxWidth)
                {
                    // The leading space belongs to the previous line, so it is dropped and the
                    // word re-measured before it starts the new line.
                    if (wordWithSpace.StartsWith(" "))
                    {
                        wordWithSpace = wordWithSpace.Substring(1);
                        size = wordWithSpace.StringSize(attribute);
                        width = size.Width;
                    }
                    newLines.Add(currentLine);
                    currentLine = wordWithSpace;
                    lineWidth = width;
                    continue;
                }
                currentLine += wordWithSpace;
                lineWidth += width;
            }
            if (currentLine.Length > 0)
                newLines.Add(currentLine);
            for (var i = 0; i < newLines.Count; i++)
            {
                lines += newLines[i];
                if (i < newLines.Count - 1)
                    lines += Environment.NewLine;
            }
            return lines;
        }

        /// <summary>
        /// Returns a <see langword="string"/> that contains wrapped text as set by the params
        /// </summary>
        /// <param name="text">The string to wrap</param>
        /// <param name="font">The <see cref="NSFont"/> instance to use when measuring text width</param>
        /// <param name="maxWidth">The max width of the text in the <see langword="string"/></param>
        /// <returns>Wrapped string</returns>
        public static string WrapWithLineBreaks(this string text, NSFont font, nfloat maxWidth)
        {
            // Widths under 10 are treated as too narrow to wrap and the text is returned as is,
            // including null.
            if (maxWidth < 10)
                return text;
            
            var line = new StringBuilder();
            var attribute = new NSStringAttributes
            {
                Font = font
            };

            var space = " ";
            var spaceSize = space.StringSize(attribute);
            var spaceWidth = spaceSize.Width;
            // Starting at minus one space width cancels the space added with the first word, so
            // the first line's width is just the word widths plus the spaces between them.
            var lineWidth = -spaceWidth;
            var words = text.Split(space);

            for (int i = 0; i < words.Length; i++)
            {
                var word = words[i];
                var size = word.StringSize(attribute);
                var width = size.Width;
                if (lineWidth + width + spaceWidth < maxWidth)
                {
                    // Only true after a word is on the line; for the first word lineWidth is zero
                    // (-space + word + space).
                    if (lineWidth > 0)
                        line.Append(space);
                    line.Append(word);
                    lineWidth += width + spaceWidth;
                    continue;
                }
                // A word that does not fit starts a new line even when the current line is empty,
                // so the result can begin with a line break when the first word is too wide.
                line.AppendLine();
                line.Append(word);
                // The new line's width excludes a space, unlike the start value of minus one
                // space, so the next test on this line includes the separating space.
                lineWidth = width;
            }

            return line.ToString();
        }

        /// <summary>
        /// Splits the text into lines of the max width and returns the total height
        /// </summary>
        /// <param name="input">The text</param>
        /// <param name="maxWidth">The max width of the text</param>
        /// <param name="font">The font</param>
        /// <returns>The <see cref="nfloat"/> height of the wrapped text</returns>
        static nfloat VerifiedFontHeight(string input, nfloat maxWidth, NSFont font)
        {
            var space = " ";
            var words = input.Split(space);
            var attribute = new NSStringAttributes
            {
                Font = font
            };
            // The full string's height is used as one line's height; every wrap adds another line
            // of that height.
            var size = input.StringSize(attribute);
            var lineHeight = size.Height;
            var height = lineHeight;
            size = space.StringSize(attribute);
            var spaceWidth = size.Width;
            var lineWidth = -spaceWidth;
            for (var i = 0; i < words.Length; i++)
            {
                size = words[i].StringSize(attribute);
                var wordWidth = size.Width;
                if (wordWidth + spaceWidth + lineWidth < maxWidth)
                {
                    lineWidth = lineWidth + spaceWidth + wordWidth;
                    continue;
                }
                // A wrapped word counts as a new line; a word wider than maxWidth still counts as
                // one line.
                lineWidth = wordWidth;
                height += lineHeight;
            }
            return height;
        }

        /// <summary>
        /// Fits a line of text with a font, max width and max height that it can occupy. The font is made smaller until the text fits or the minimum size is reached
        /// </summary>
        /// <param name="input">The text</param>
        /// <param name="font">The <see cref="NSFont"/> instance to use</param>
        /// <param name="maxWidth">The max width the text occupy</param>
        /// <param name="height">The total height the text occupy</param>
        /// <param name="minSize">The minimum point size that the font can go down to</param>
        /// <param name="resizesToFit">Should the text also be shortened? This will continue to remove characters until it fits</param>
        /// <param name="lineBreakMode">The break mode for the text</param>
        /// <returns>Fitted string</returns>
        public static String TruncateWithEllipsis(
            this String input,
            ref NSFont font,
            nfloat maxWidth,
            nfloat height,
            nfloat minSize,
            bool resizesToFit = false,
            NSLineBreakMode lineBreakMode = NSLineBreakMode.Clipping)
        {
            if (font == null)
                throw new NullReferenceException("font must be set.");
            // Abs allows the minimum-width test to work on a negative width, but the loops below
            // still compare against the signed maxWidth.
            var text = Math.Abs(maxWidth);
            const double minTextWidth = StandardSizes.MeasurementsSmall * StandardSizes.Scale;
            // Widths below the scaled minimum are returned unchanged, before the empty check, so
            // null input returns null here rather than an empty string.
            if (text < minTextWidth)
                return input;
            if (string.IsNullOrEmpty(input))
                return string.Empty;

            var attributes = new NSStringAttributes
            {
                Font = font
            };
            var stringSize = input.StringSize(attributes);
            var fontHeight = stringSize.Height;
            var fontName = font.FontName;
            var fontPoint = font.PointSize;

            while (
                ((stringSize.Width > maxWidth) ||
                (fontHeight > height)) &&
                fontPoint > minSize)
            {
                fontPoint--;
                // reset the current fonts
                attributes.Font = NSFont.FromFontName(fontName, fontPoint);
                //size of the string
                stringSize = input.StringSize(attributes);
                //get the font height
                fontHeight = VerifiedFontHeight(input, maxWidth, attributes.Font);
            }

            var ellipsis = lineBreakMode == NSLineBreakMode.TruncatingHead
                ? EllipsisPosition.START
                : lineBreakMode == NSLineBreakMode.TruncatingMiddle
                    ? EllipsisPosition.INLINE
                    : EllipsisPosition.END;
            if (resizesToFit)
            {
                //when we need to shave off more of the string. we remove it from the ending or start
                while (input.Length > 1 && maxWidth > 0 &&
                       (stringSize.Width > maxWidth || fontHeight > height))
                {
                    // One character per pass, each followed by a new measurement, so cost grows
                    // with the number of characters removed.
                    input = input.RemoveCharsFromString(ellipsis, 1);
                    stringSize = input.StringSize(attributes);
                    fontHeight = VerifiedFontHeight(input, maxWidth, attributes.Font);
                }
            }
            // The caller's font is replaced through the ref parameter with the final shrunk font,
            // so the returned string must be drawn with it to match the measured size.
            font = attributes.Font;
            return input;
        }

        /// <summary>
        /// Fits a line of text with a font, max width and max height that it can occupy. if the line is too long it removes characters until it fits
        /// </summary>
        /// <param name="input">The text to fit</param>
        /// <param name="font">The <see cref="NSFont"></see> to use</param>
        /// <param name="maxWidth">The maximum width the text should occupy</param>
        /// <param name="maxHeight">The maximum height the text should occupy</param>
        /// <param name="lineBreakMode">Where the text is shortened. <see cref="NSLineBreakMode.TruncatingHead"/> ==> START, <see cref="NSLineBreakMode.TruncatingMiddle" /> ==> INLINE, otherwise ==> END</param>
        /// <returns>The fitted string of text</returns>
        public static string FitToWidth(this string input, NSFont font, nfloat maxWidth, nfloat maxHeight, NSLineBreakMode lineBreakMode = NSLineBreakMode.Clipping)
        {
            // Width and height are measured fresh with the given font for each candidate string;
            // the font is never shrunk here, only the text.
            return input.GenericFitString((float)maxWidth, (str) =>
            {
                var attributes = new NSStringAttributes {Font = font};
                var size = str.StringSize(attributes);
                return (float)size.Width;
            }, (float)maxHeight, (str) =>
            {
                var attributes = new NSStringAttributes {Font = font};
                var size = str.StringSize(attributes);
                return (float)size.Height;
            }, lineBreakMode == NSLineBreakMode.TruncatingHead ? EllipsisPosition.START : (lineBreakMode == NSLineBreakMode.TruncatingMiddle ? EllipsisPosition.INLINE : EllipsisPosition.END));
        }
    }

    /// <summary>
    /// Collects matching views depth-first over the whole tree below view, excluding view itself.
    /// </summary>
    internal static class SubviewCollector
    {
        public static List<T> CollectSubviews<T>(NSView view) where T : NSView
        {
            var tempViews = new List<T>();
            SubViews(view, tempViews);
            return tempViews;
        }

        static void SubViews<T>(NSView view, List<T> currentViews) where T : NSView
        {
            var subViews = view.Subviews;
            for (var i = 0; i < subViews.Length; i++)
            {
                var subview = subViews[i];
                var newView = subview as T;
                if (newView != null)
                    currentViews.Add(newView);
                // Recursion continues into matching views too, so nested matches are included
                // after their parent.
                SubViews(subview, currentViews);
            }
        }
    }

    /// <summary>
    /// Standard fonts scaled for the views.
    /// </summary>
    public static class AppFonts
    {
        /// <summary>
        /// The system font at the standard (medium) size.
        /// </summary>
        public static NSFont SystemFont
        {
            get
            {
                return NSFont.SystemFontOfSize((nfloat)(Fonts.Medium * StandardSizes.Scale));
            }
        }

        /// <summary>
        /// Each getter builds a new NSFont on every access.
        /// </summary>
        public static NSFont SystemFontExtraSmall
        {
            get
            {
                return NSFont.SystemFontOfSize((nfloat)(Fonts.ExtraSmall * StandardSizes.Scale));
            }
        }

        public static NSFont SystemFontSmall
        {
            get
            {
                return NSFont.SystemFontOfSize((nfloat)(Fonts.Small * StandardSizes.Scale));
            }
        }

        public static NSFont SystemFontMedium
        {
            get
            {
                return NSFont.SystemFontOfSize((nfloat)(Fonts.Medium * StandardSizes.Scale));
            }
        }

        public static NSFont SystemFontLarge
        {
            get
            {
                return NSFont.SystemFontOfSize((nfloat)(Fonts.Large * StandardSizes.Scale));
            }
        }

        public static NSFont SystemFontExtraLarge
        {
            get
            {
                return NSFont.SystemFontOfSize((nfloat)(Fonts.ExtraLarge * StandardSizes.Scale));
            }
        }

        public static NSFont BoldFontExtraSmall
        {
            get
            {
                return NSFont.BoldSystemFontOfSize((nfloat)(Fonts.ExtraSmall * StandardSizes.Scale));
            }
        }

        public static NSFont BoldFontSmall
        {
            get
            {
                return NSFont.BoldSystemFontOfSize((nfloat)(Fonts.Small * StandardSizes.Scale));
            }
        }

        public static NSFont BoldFontMedium
        {
            get
            {
                return NSFont.BoldSystemFontOfSize((nfloat)(Fonts.Medium * StandardSizes.Scale));
            }
        }

        public static NSFont BoldFontLarge
        {
            get
            {
                return NSFont.BoldSystemFontOfSize((nfloat)(Fonts.Large * StandardSizes.Scale));
            }
        }

        /// <summary>
        /// Unlike the fonts above, these sizes are not multiplied by StandardSizes.Scale.
        /// </summary>
        public static NSFont CalculatorFont
        {
            get
            {
                return NSFont.SystemFontOfSize((nfloat)Fonts.Calculator);
            }
        }

        public static NSFont MeasurementsLargeFont
        {
            get
            {
                return NSFont.SystemFontOfSize((nfloat)Fonts.MeasurementsLarge);
            }
        }

        public static NSFont AutoCompleteListBoxFont { get { return NSFont.SystemFontOfSize((nfloat)Fonts.AutoCompleteListBox); } }
    }
}
