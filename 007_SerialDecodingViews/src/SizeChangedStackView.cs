/*
 * Raises SizeChanged with the incoming size before the base stack view applies it, so handlers see
 * the new size while the old frame still holds.
 */
using System;
using AppKit;
using CoreGraphics;

namespace SerialDecodingViews
{
    public class SizeChangedStackView : NSStackView
    {
        public event Action<CGSize> SizeChanged;

        public override void SetFrameSize(CGSize newSize)
        {
            Action<CGSize> action = SizeChanged;
            if (action != null)
            {
                action(newSize);
            }
            base.SetFrameSize(newSize);
        }
    }
}
