/*
 * Holds a floating-point width and height, with equality on their values.
 */
using System;

namespace Velbebex.Common.Types.Drawing
{
    public struct SizeF : IEquatable<SizeF>
    {
        public SizeF(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; set; }
        public float Height { get; set; }

        /// <summary>
        /// Uses exact float comparison, so a size holding NaN never equals itself, and sizes that
        /// differ only in the last bit are unequal.
        /// </summary>
        public bool Equals(SizeF other) => Width == other.Width && Height == other.Height;
        public override bool Equals(object obj) => obj is SizeF other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Width, Height);

        public static bool operator ==(SizeF left, SizeF right) => left.Equals(right);
        public static bool operator !=(SizeF left, SizeF right) => !left.Equals(right);
    }
}
