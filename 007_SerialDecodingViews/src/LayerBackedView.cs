/*
 * Hosts only PopupContainer children on a layer-backed view, and has each popup refresh its frame
 * whenever this view is resized.
 */
using AppKit;
using CoreGraphics;

namespace SerialDecodingViews
{
    public class LayerBackedView : NSView
    {
        public LayerBackedView()
        {
            WantsLayer = true;
        }

        public override void AddSubview(NSView aView)
        {
            // Any other view is dropped without an error, so the caller gets no sign that it was
            // not added.
            if (aView is PopupContainer)
            {
                base.AddSubview(aView);
            }
        }

        public override void SetFrameSize(CGSize newSize)
        {
            base.SetFrameSize(newSize);
            NSView[] subviews = Subviews;
            for (int index = 0; index < subviews.Length; index++)
            {
                NSView subview = subviews[index];
                PopupContainer popup = subview as PopupContainer;
                if (popup != null)
                {
                    popup.RefreshFrame();
                }
                else
                {
                    // Non-popup children that got in by some other route are removed here rather
                    // than refreshed.
                    subview.RemoveFromSuperview();
                }
            }
        }
    }
}
