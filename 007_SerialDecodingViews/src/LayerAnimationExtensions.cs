/*
 * Animates a Core Animation layer property to a new colour from its current value, and also writes
 * the final colour to the layer so it keeps it once the animation is done.
 */
namespace SerialDecodingViews
{
    using Foundation;
    using CoreAnimation;
    using CoreGraphics;

    public static class LayerAnimationExtensions
    {
        // Core Animation
        public static void AnimateColor(this CALayer layer, CGColor color, string attrname, double duration)
        {
            var fade = CABasicAnimation.FromKeyPath(attrname);
            fade.To = NSObject.FromObject(color);
            // The start value is read before the model value is overwritten below, so the fade
            // begins at the colour currently set.
            fade.From = layer.ValueForKey(new NSString(attrname));
            fade.Duration = duration;
            fade.RemovedOnCompletion = false;
            fade.FillMode = CAFillMode.Forwards;

            // Keyed by the property name, so a newer colour animation on the same property
            // replaces an older one.
            layer.AddAnimation(fade, attrname);
      
            layer.SetValueForKey(NSObject.FromObject(color), new NSString(attrname));
        }
    }


}
