/*
 * Pairs a layout constraint with a spacing value, both set through the constructor and read-only
 * outside the class.
 */
using System;
using AppKit;
using CoreGraphics;

namespace SerialDecodingViews
{
    public class ConstraintSpacing
    {
        public NSLayoutConstraint Constraint { get; private set; }
        public nfloat Spacing { get; private set; }

        public ConstraintSpacing(NSLayoutConstraint constraint, nfloat spacing)
        {
            Constraint = constraint;
            Spacing = spacing;
        }
    }
}
