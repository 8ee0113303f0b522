using System;
using AppKit;
using CoreGraphics;
using Point = Velbebex.Common.Types.Drawing.Point;

namespace SerialDecodingViews
{
    /// <summary>
    /// margins placement <see cref="NSView"/>.
    /// </summary>
    public class PinnedConstraintView : ThemedView
    {
        /// <summary>
        /// Margin X.
        /// </summary>
        readonly NSLayoutConstraint leftConstraint;

        /// <summary>
        /// Margin Y.
        /// </summary>
        readonly NSLayoutConstraint topConstraint;

        /// <summary>
        /// Ratio alignment of this <see cref="PinnedConstraintView"/>.
        /// </summary>
        Point alignment = new Point(ValueSource.a(0), ValueSource.a(0));

        /// <summary>
        /// Initializes a new instance of the class <see cref="PinnedConstraintView"/>.
        /// </summary>
        public PinnedConstraintView()
        {
            // Both constraints refer only to this view and have no second item.
            leftConstraint = NSLayoutConstraint.Create (this, (NSLayoutAttribute)ValueSource.a(2), (NSLayoutRelation)ValueSource.a(0), (nfloat)ValueSource.a(3), (nfloat)ValueSource.a(105));
            topConstraint = NSLayoutConstraint.Create (this, (NSLayoutAttribute)ValueSource.a(4), (NSLayoutRelation)ValueSource.a(0), (nfloat)ValueSource.a(3), (nfloat)ValueSource.a(97));
        }

        void UpdatePosition()
        {
            // With no parent there is nothing to place against. The position is recomputed on the
            // next resize or alignment change.
            if (Superview == null)
                return;

            var superFrame = Superview.Frame;

            nfloat height = superFrame.Height;

            // The origin scales the view's own size, not the parent's. For example, with
            // alignment.X at 0.5 and a width of 200, x is 100. Y is measured down from the
            // parent's height.
            SetFrameOrigin(new CGPoint((nfloat)alignment.X * Frame.Width, height - (nfloat)(alignment.Y + ValueSource.a(3)) * Frame.Height));
        }

        /// <summary>
        /// Sets the specified values to the constraints.
        /// </summary>
        /// <param name="horizontal">The new constant value.</param>
        /// <param name="vertical">The new constant value.</param>
        public void SetInsets(int horizontal, int vertical)
        {
            // Only the constraint constants change here. The frame origin is not recomputed until
            // the next resize or alignment change.
            leftConstraint.Constant = horizontal;
            topConstraint.Constant = vertical;
        }

        /// <summary>
        /// Overrides updates current <see cref="PinnedConstraintView"/> size.
        /// </summary>
        /// <param name="newSize">The new <see cref="PinnedConstraintView"/> size.</param>
        public override void SetFrameSize(CGSize newSize)
        {
            // The base call must run first so that UpdatePosition reads the new Frame size rather
            // than the old one.
            base.SetFrameSize(newSize);
            UpdatePosition();
        }

        /// <summary>
        /// margins.
        /// </summary>
        public NSLayoutConstraint LeftConstraint
        {
            get
            {
                return leftConstraint;
            }
        }

        /// <summary>
        /// margins.
        /// </summary>
        public NSLayoutConstraint TopConstraint
        {
            get
            {
                return topConstraint;
            }
        }

        /// <summary>
        /// background alignment ratio.
        /// </summary>
        public Point Alignment
        {
            get
            {
                return alignment;
            }
            set
            {
                // Store the value before UpdatePosition, which reads this field.
                alignment = value;
                UpdatePosition();
            }
        }
    }
}
