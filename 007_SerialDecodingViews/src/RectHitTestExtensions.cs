/*
 * Tests whether an integer Point lies inside a CGRect by widening its coordinates to nfloat and
 * using CGRect.Contains.
 */
using System;
using AppKit;
using CoreGraphics;
using Velbebex.Common.Types.Drawing;

namespace SerialDecodingViews
{
    public static class RectHitTestExtensions
    {
        public static bool ContainsPoint(this CGRect rectToTest, Point point)
        {
            return rectToTest.Contains((nfloat)point.X, (nfloat)point.Y);
        }
    }
}
