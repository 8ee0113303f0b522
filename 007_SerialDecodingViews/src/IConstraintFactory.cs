/*
 * Declares one AppKit contract that turns a container and its views into layout constraints.
 */
using AppKit;

namespace SerialDecodingViews
{
    public interface IConstraintFactory
    {
        NSLayoutConstraint[] CreateConstraints(NSView container, NSView[] views);
    }
}
