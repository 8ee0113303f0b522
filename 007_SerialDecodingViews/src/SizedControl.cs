/*
 * A scroller that always reports Regular control size and discards any size assigned to it.
 */
using AppKit;
using CoreGraphics;

namespace SerialDecodingViews
{
    public class SizedControl : ThemedScroller
    {
        public SizedControl(CGRect frame, bool option = false) : base(frame)
        {
        }

        public override NSControlSize ControlSize
        {
            get { return NSControlSize.Regular; }
            set { }
        }
    }
}
