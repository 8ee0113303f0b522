/*
 * Wraps one content view and pins it to the container with three equality constraints at
 * multiplier 1 and offset 0: left to left, right to right, and one more attribute read from
 * ConstantTable on both views.
 */
using AppKit;
using CoreGraphics;
using Foundation;

namespace SerialDecodingViews
{
    public class ConstrainedContainerView : NSView
    {
        public ConstrainedContainerView(NSView content)
        {
            // Autoresizing-mask translation is switched off first so these constraints alone place
            // the content.
            content.TranslatesAutoresizingMaskIntoConstraints = false;

            this.AddSubview(content);
            this.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(content, (NSLayoutAttribute)ConstantTable.a(14), NSLayoutRelation.Equal, this, (NSLayoutAttribute)ConstantTable.a(14), 1, 0),
                NSLayoutConstraint.Create(content, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(content, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
            });
        }
    }
}
