/*
 * Flipped view, sized by Auto Layout, that raises FrameSizeChanged with the new size after each
 * SetFrameSize.
 */
using System;
using AppKit;
using CoreGraphics;

namespace SerialDecodingViews
{
    public class ResizableView : NSView
    {
        public ResizableView()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;
        }

        public override bool IsFlipped => true;

        public event Action<CGSize> FrameSizeChanged;

        public override void SetFrameSize(CGSize newSize)
        {
            base.SetFrameSize(newSize);
            // The local copy keeps the null check and the call on the same delegate.
            Action<CGSize> action = FrameSizeChanged;
            if (action == null)
            {
                return;
            }
            action(newSize);
        }
    }
}
