/*
 * A text field whose cell is an InsetTextCell, with the four Inset properties writing padding
 * straight through to that cell. Every Inset setter and HasValidationIcon recompute an extra size,
 * which IntrinsicContentSize adds to the base size, so layout can reserve room for the vertical
 * padding.
 */
using System;
using CoreGraphics;

namespace SerialDecodingViews
{
    public class InsetTextFieldView : ThemedTextField2
    {
        /// <summary>
        /// Until HasValidationIcon is first set to true, this 12 by 12 default is added as is, so a
        /// base size of 100 by 22 reports 112 by 34.
        /// </summary>
        private CGSize _intrinsicContentSize = new CGSize(12, 12);
        private bool _hasValidationIcon;
        private readonly InsetTextCell _cellInsets;

        public InsetTextFieldView()
        {
            // The cell has to exist before the next line, because InsetCell returns this field and
            // would otherwise hand a null cell to the base.
            _cellInsets = new InsetTextCell();
            base.Cell = InsetCell;
        }

        /// <summary>
        /// The extra size changes only while HasValidationIcon is true, becoming zero width and the sum
        /// of the top and bottom paddings; otherwise the previous value stays.
        /// </summary>
        private void UpdateIntrinsicContentSize()
        {
            nfloat height = _cellInsets.Top + _cellInsets.Bottom;
            if (_hasValidationIcon)
            {
                _intrinsicContentSize = new CGSize((nfloat)0, height);
            }
        }

        public override CGSize IntrinsicContentSize
        {
            // CGSize addition sums widths and heights, so with Top 3 and Bottom 3 while
            // HasValidationIcon is true, the height grows by 6.
            get { return base.IntrinsicContentSize + _intrinsicContentSize; }
        }

        public InsetTextCell InsetCell
        {
            get { return _cellInsets; }
        }

        public bool HasValidationIcon
        {
            get { return _hasValidationIcon; }
            set
            {
                // The flag is stored first because UpdateIntrinsicContentSize reads it.
                _hasValidationIcon = value;
                UpdateIntrinsicContentSize();
            }
        }

        public nfloat InsetLeft
        {
            get { return InsetCell.Left; }
            set
            {
                // Left and Right changes also trigger the update, but only Top and Bottom affect
                // its result, and the width it sets is zero.
                InsetCell.Left = value;
                UpdateIntrinsicContentSize();
            }
        }

        public nfloat InsetTop
        {
            get { return InsetCell.Top; }
            set
            {
                InsetCell.Top = value;
                UpdateIntrinsicContentSize();
            }
        }

        public nfloat InsetRight
        {
            get { return InsetCell.Right; }
            set
            {
                InsetCell.Right = value;
                UpdateIntrinsicContentSize();
            }
        }

        public nfloat InsetBottom
        {
            get { return InsetCell.Bottom; }
            set
            {
                InsetCell.Bottom = value;
                UpdateIntrinsicContentSize();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The view owns its cell, so the cell is released only on explicit disposal and
                // not on the finalizer path.
                InsetCell.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
