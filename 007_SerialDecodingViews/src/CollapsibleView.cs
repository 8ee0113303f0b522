/*
 * Collapses or expands a view by swapping two layout constraints that subclasses assign; setting
 * IsCollapsed removes one state's constraint and adds the other's.
 */
using System.Linq;
using AppKit;

namespace SerialDecodingViews
{
    public class CollapsibleView : NSView
    {
        bool collapsed;
        public bool IsCollapsed {
            get {
                return collapsed;
            } set {
                collapsed = value;
                NSLayoutConstraint toRemove = collapsed ? ExpandedConstraint : CollapsedConstraint;
                NSLayoutConstraint toConstrainWith = collapsed ? CollapsedConstraint : ExpandedConstraint;
                // Either constraint may be null, and removal happens only when it is attached.
                if (toRemove != null && Constraints.Contains(toRemove))
                    RemoveConstraint(toRemove);
                if (toConstrainWith != null)
                    AddConstraint(toConstrainWith);
            }

        }

        protected NSLayoutConstraint CollapsedConstraint, ExpandedConstraint;

        public CollapsibleView (){}
    }
}
