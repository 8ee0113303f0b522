/*
 * Holds a colour as four read-only byte channels, alpha first, with equality over all four values.
 */
using System;

namespace Velbebex.Common.Types.Drawing
{
    /// <summary>
    /// An ARGB colour, one byte a channel.
    /// </summary>
    public partial struct Color : IEquatable<Color>
    {
        public Color(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        public byte A { get; }
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }

        /// <summary>
        /// No colour: every channel zero.
        /// </summary>
        public static Color Empty => default;

        /// <summary>
        /// Each int is cast to a byte, which in the default unchecked context keeps its low eight
        /// bits: 256 gives 0 and -1 gives 255.
        /// </summary>
        public static Color FromArgb(int a, int r, int g, int b) => new Color((byte)a, (byte)r, (byte)g, (byte)b);

        /// <summary>
        /// All four channels must match, so Empty equals FromArgb(0, 0, 0, 0).
        /// </summary>
        public bool Equals(Color other) => A == other.A && R == other.R && G == other.G && B == other.B;
        public override bool Equals(object obj) => obj is Color other && Equals(other);
        /// <summary>
        /// Hashes the same four channels that Equals compares.
        /// </summary>
        public override int GetHashCode() => HashCode.Combine(A, R, G, B);
        public static bool operator ==(Color left, Color right) => left.Equals(right);
        public static bool operator !=(Color left, Color right) => !left.Equals(right);
    }
}
