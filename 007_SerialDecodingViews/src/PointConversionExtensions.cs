/*
 * Converts between the shared integer Point type and CoreGraphics CGPoint.
 */
using System;
using CoreGraphics;
using Velbebex.Common.Types.Drawing;

namespace SerialDecodingViews
{
    public static class PointConversionExtensions
    {
        public static CGPoint ToCGPoint(this Point point)
        {
            return new CGPoint((nfloat)point.X, (nfloat)point.Y);
        }

        public static Point ToPoint(this CGPoint point)
        {
            // Casting to int truncates toward zero, so (2.7, -1.5) becomes (2, -1), and a round
            // trip loses the fraction.
            return new Point((int)point.X, (int)point.Y);
        }
    }
}
