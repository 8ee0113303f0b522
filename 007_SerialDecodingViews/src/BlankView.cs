namespace SerialDecodingViews;

using AppKit;
using CoreGraphics;

/// <summary>
/// Transparent view that swallows mouse clicks, drags and moves so they never reach the views
/// beneath it.
/// </summary>
public class BlankView : NSView
{
    public BlankView()
    {
        WantsLayer = true;
        // Alpha 0 keeps the view fully see-through while it still catches events.
        Layer.BackgroundColor = new CGColor(0,0,0,0);
    }

    public override void MouseDown(NSEvent theEvent)
    {
        //empty implementation is intentional
    }

    public override void MouseUp(NSEvent theEvent)
    {
        //empty implementation is intentional
    }

    public override void MouseDragged(NSEvent theEvent)
    {
        //empty implementation is intentional
    }

    public override void MouseMoved(NSEvent theEvent)
    {
        //empty implementation is intentional
    }
}
