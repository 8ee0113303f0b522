using System;
using System.Globalization;
using System.Linq;

namespace Velbebex.Services.Themes
{
    /// <summary>
    /// Reads a colour as the theme resources write it: "rgba(r, g, b, a)" with alpha from 0 to 1,
    /// "rgb(r, g, b)", "#AARRGGBB" or "#RRGGBB".
    /// </summary>
    public static class ResourceColorStringConverter
    {
        /// <summary>
        /// The colour's bytes, alpha first (ARGB), or RGB when the text carries no alpha.
        /// </summary>
        public static byte[] ToByteArray(string text)
        {
            var value = text.Trim();
            if (value.StartsWith("#", StringComparison.Ordinal))
            {
                var hex = value.Substring(1);
                if (hex.Length != 6 && hex.Length != 8)
                    throw new FormatException($"Not a colour: {text}");
                return Enumerable.Range(0, hex.Length / 2)
                    .Select(i => byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture))
                    .ToArray();
            }
            var open = value.IndexOf('(');
            var close = value.LastIndexOf(')');
            if (open < 0 || close < open)
                throw new FormatException($"Not a colour: {text}");
            var parts = value.Substring(open + 1, close - open - 1).Split(',')
                .Select(p => double.Parse(p.Trim(), CultureInfo.InvariantCulture))
                .ToArray();
            if (parts.Length == 3)
                return new[] { ToByte(parts[0]), ToByte(parts[1]), ToByte(parts[2]) };
            if (parts.Length == 4)
                return new[] { ToByte(parts[3] * 255), ToByte(parts[0]), ToByte(parts[1]), ToByte(parts[2]) };
            throw new FormatException($"Not a colour: {text}");
        }

        private static byte ToByte(double component) => (byte)Math.Round(Math.Max(0, Math.Min(255, component)));
    }
}
