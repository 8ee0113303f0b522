/*
 * Maps a point from a view's coordinates to its window's by walking up the superview chain and
 * adding each view's frame origin, then uses that to report a view's frame in window coordinates.
 */
using AppKit;
using CoreGraphics;

namespace SerialDecodingViews
{
    public static class ViewPositionExtensions
    {
        //https://stackoverflow.com/questions/31166140/how-do-i-get-nsview-x-and-y-coordinates-relative-to-its-nswindow/31172969
        public static void AdjustPointToAncestors(this NSView startView, ref CGPoint startingPoint)
        {
            // Recursion stops at the topmost view, whose own frame origin is not added. For
            // example, a view at (10, 5) inside one at (20, 30), which sits in that topmost view,
            // turns (0, 0) into (30, 35).
            if (startView.Superview != null)
            {
                var frame = startView.Frame;
                startingPoint = CGPoint.Add(startingPoint, new CGSize(frame.Location));
                startView.Superview.AdjustPointToAncestors(ref startingPoint);
            }
        }

        //https://stackoverflow.com/questions/31167086/obtain-coordinates-of-nsview-relative-to-a-window
        public static CGRect FrameInWindow(this NSView origin, NSWindow parent)
        {
            CGPoint point = CGPoint.Empty;
            CGRect frame = parent.Frame;

            // Starting from the zero point keeps the result in window coordinates
            // rather than screen ones.
            point = CGPoint.Empty;
            origin.AdjustPointToAncestors(ref point);
            frame = origin.Frame;

            // Combines the origin accumulated from the ancestors with the size of the view's own
            // frame.
            return new CGRect(point, frame.Size);
        }
    }
}
