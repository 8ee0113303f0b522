using System;
using Velbebex.Helpers.Extensions.Ellipsis;

namespace Velbebex.Helpers.Extensions
{
    public static class StringExtension
    {
        private const string Ellipsis = "…";

        /// <summary>
        /// The text less count characters taken from its start, its middle or its end.
        /// </summary>
        public static string RemoveCharsFromString(this string text, EllipsisPosition position, int count)
        {
            count = Math.Min(count, text.Length);
            switch (position)
            {
                case EllipsisPosition.START:
                    return text.Substring(count);
                case EllipsisPosition.INLINE:
                    return text.Remove((text.Length - count) / 2, count);
                default:
                    return text.Substring(0, text.Length - count);
            }
        }

        /// <summary>
        /// The text as it is when it fits the width and height as measured, otherwise cut at the
        /// position, with an ellipsis there, until it fits; empty when nothing of it fits.
        /// </summary>
        public static string GenericFitString(this string text, float maxWidth, Func<string, float> measureWidth, float maxHeight, Func<string, float> measureHeight, EllipsisPosition position)
        {
            bool Fits(string candidate) => measureWidth(candidate) <= maxWidth && measureHeight(candidate) <= maxHeight;
            if (string.IsNullOrEmpty(text) || Fits(text))
                return text;
            var kept = text;
            while (kept.Length > 0)
            {
                kept = kept.RemoveCharsFromString(position, 1);
                var candidate = WithEllipsis(kept, position);
                if (kept.Length > 0 && Fits(candidate))
                    return candidate;
            }
            return string.Empty;
        }

        private static string WithEllipsis(string kept, EllipsisPosition position)
        {
            switch (position)
            {
                case EllipsisPosition.START:
                    return Ellipsis + kept;
                case EllipsisPosition.INLINE:
                    var head = (kept.Length + 1) / 2;
                    return kept.Substring(0, head) + Ellipsis + kept.Substring(head);
                default:
                    return kept + Ellipsis;
            }
        }
    }
}
