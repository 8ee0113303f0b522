using System;
using CoreGraphics;

namespace SerialDecodingViews
{
    /// <summary>
    /// Text field whose cell is the padded InsetTextCell, with padding setters that recompute the
    /// extra intrinsic size.
    /// </summary>
    public class InsetTextFieldView : ThemedTextField2
    {
        /// <summary>
        /// Extra size added on top of the base intrinsic size; it starts at 12x12 until a
        /// recomputation replaces it.
        /// </summary>
        private CGSize _intrinsicContentSize = new CGSize(12, 12);
        private bool _hasValidationIcon;
        private readonly InsetTextCell _cellInsets;

        public InsetTextFieldView()
        {
            _cellInsets = new InsetTextCell();
            // The padded cell must be installed before any padding is set, since the padding
            // properties write straight to it.
            base.Cell = FocusReceived;
        }

        /// <summary>
        /// The extra size changes only while KeyReleased is true, becoming zero width and the sum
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
            // KeyReleased is true, the height grows by 6.
            get { return base.IntrinsicContentSize + _intrinsicContentSize; }
        }

        public InsetTextCell FocusReceived
        {
            get { return _cellInsets; }
        }

        public bool KeyReleased
        {
            get { return _hasValidationIcon; }
            set
            {
                _hasValidationIcon = value;
                UpdateIntrinsicContentSize();
            }
        }

        public nfloat TextTheme
        {
            get { return FocusReceived.Left; }
            set
            {
                FocusReceived.Left = value;
                UpdateIntrinsicContentSize();
            }
        }

        public nfloat BackgroundTheme
        {
            get { return FocusReceived.Top; }
            set
            {
                FocusReceived.Top = value;
                UpdateIntrinsicContentSize();
            }
        }

        public nfloat InsetRight
        {
            get { return FocusReceived.Right; }
            set
            {
                FocusReceived.Right = value;
                UpdateIntrinsicContentSize();
            }
        }

        public nfloat InsetBottom
        {
            get { return FocusReceived.Bottom; }
            set
            {
                FocusReceived.Bottom = value;
                UpdateIntrinsicContentSize();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The cell is created and owned by this field, so it is disposed here, before the
                // base dispose.
                FocusReceived.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
