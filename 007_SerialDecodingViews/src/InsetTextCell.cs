/*
 * A text cell that keeps four paddings, each zero by default. It shrinks the given rectangle by
 * them before the base cell works out where text is drawn.
 */
using System;
using CoreGraphics;

namespace SerialDecodingViews
{
    public class InsetTextCell : ThemedTextFieldCell
    {
        public nfloat Left
        {
            get { return _leftPadding; }
            set { _leftPadding = value; }
        }

        public nfloat Bottom
        {
            get { return _bottomPadding; }
            set { _bottomPadding = value; }
        }

        public nfloat Right
        {
            get { return _rightPadding; }
            set { _rightPadding = value; }
        }

        public nfloat Top
        {
            get { return _topPadding; }
            set { _topPadding = value; }
        }

        public override CGRect DrawingRectForBounds(CGRect theRect)
        {
            // With bounds (0, 0, 200, 30) and Left 4, Right 6, Top 3, Bottom 3, the rectangle
            // becomes (4, 3, 190, 24). Paddings larger than the bounds are not clamped.
            var titleRect = new CGRect(theRect.Location.X + Left, theRect.Location.Y + Top,
              theRect.Size.Width - Right - Left,
              theRect.Size.Height - Bottom - Top);
            var returnVal = base.DrawingRectForBounds(titleRect);
            return returnVal;
        }

        private nfloat _leftPadding = 0;
        private nfloat _bottomPadding = 0;
        private nfloat _rightPadding = 0;
        private nfloat _topPadding = 0;
    }
}
