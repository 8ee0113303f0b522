/*
 * Builds NSViews for view models through a view locator resolved once, and lays views out with
 * Auto Layout. PinToEdges makes a view fill its container. LayoutSubviewsRecursively stops a whole
 * view tree from generating constraints out of autoresizing masks, which lets explicit constraints
 * like these govern it. ConstrainSubviewStack removes every constraint the container holds and
 * arranges its visible subviews in pairs as rows of a two-column grid. When a parent view is
 * given, it also replaces one of that parent's constraints with a minimum width based on the row
 * count.
 */
using System;
using System.Linq;
using AppKit;
using Foundation;
using Velbebex.MVVM.ViewLocation;
using Velbebex.MVVM.IoC;


namespace SerialDecodingViews
{
    /// <summary>
    /// UI Helpers
    /// </summary>
    public static class ViewLayoutHelpers
    {
        /// <summary>
        /// This is resolved once in the static initializer and shared by every factory returned
        /// from GetViewFactory.
        /// </summary>
        private static readonly Velbebex.MVVM.ViewLocation.IViewLocator viewLocator = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.MVVM.ViewLocation.IViewLocator>("VelbebexIoC.DefaultInstanceName");

        /// <summary>
        /// A fancier way of creating a new NSView from a ViewModel type.
        /// Defaults to constructing a particular view based on the type of ViewModel it is given.
        /// </summary>
        public static Func<T, NSView> GetViewFactory<T>()
        {
            // The view is chosen by the runtime type of the view model, not by T. A null view
            // model throws NullReferenceException at GetType, and a created object that is not an
            // NSView yields null.
            return (viewModel) => viewLocator.CreateView(viewModel.GetType(), viewModel) as NSView;
        }

        /// <summary>
        /// Turns off autoresizing mask translation for the view and all of its subviews.
        /// Part of the workaround to insure auto sizing works correctly.
        /// </summary>
        public static void LayoutSubviewsRecursively(NSView view)
        {
            // With autoresizing translation off, the view gets no implicit frame constraints, so
            // it needs explicit constraints to be positioned at all.
            view.TranslatesAutoresizingMaskIntoConstraints = false;
            NSView[] rb_subViews = view.Subviews;
            for (int i = 0; i < rb_subViews.Length; ++i)
            {
                // Depth-first recursion covers every descendant, not only direct children.
                LayoutSubviewsRecursively(rb_subViews[i]);
            }
        }

        /// <summary>
        /// Pins all edges of the view to the edges of the container.
        /// </summary>
        public static void PinToEdges(NSView view, NSView container)
        {
            // Setting Active installs each constraint on the views' nearest common ancestor, so
            // view and container must share one; equal anchors with no constant make the view fill
            // the container exactly.
            view.TopAnchor.ConstraintEqualToAnchor(container.TopAnchor).Active = true;
            view.BottomAnchor.ConstraintEqualToAnchor(container.BottomAnchor).Active = true;
            view.RightAnchor.ConstraintEqualToAnchor(container.RightAnchor).Active = true;
            view.LeftAnchor.ConstraintEqualToAnchor(container.LeftAnchor).Active = true;
        }

        /// <summary>
        /// Arranges the visible subviews of the container in rows of two.
        /// </summary>
        /// <param name="parentView">The view whose width follows the number of rows</param>
        /// <param name="containerView">The view whose subviews need to be constrained</param>
        /// <param name="offset">Between the views</param>
        public static void ConstrainSubviewStack(NSView parentView, NSView containerView, int offset = 5)
        {
            // A container with no subviews is left untouched, including its existing constraints.
            if (containerView.Subviews.Length > 0)
            {
                NSView activeParent = containerView;
                var existingConstraints = containerView.Constraints;
                // Every constraint the container holds is removed first, including any not tied to
                // its subviews, so repeated calls replace the layout instead of stacking
                // conflicting constraints.
                activeParent.RemoveConstraints(existingConstraints);
                // Hidden subviews are skipped but the Subviews order is kept, so indices 0 and 1
                // form the first row, 2 and 3 the second, and so on.
                var viewsToConstrain = containerView.Subviews.ToList().Where(subView => !subView.Hidden)?.ToArray();

                // When every subview is hidden, the method returns after the removal above,
                // leaving the container without constraints.
                if (null == viewsToConstrain || !viewsToConstrain.Any())
                {
                    return;
                }

                // With an odd count, such as 5 visible views, this throws after the container's
                // constraints have already been removed.
                if ((viewsToConstrain.Length % 2) != 0)
                {
                    throw new Exception("There is not even number of elements in the array.");
                }

                // parentView is optional; when it is null, only the container's constraints
                // change.
                if (null != parentView)
                {
                    //first remove this constraing that is set in designer by default
                    parentView.RemoveConstraint(parentView.Constraints.Last());
                    // Integer division gives the row count: 6 visible views make 3 rows, so the
                    // parent must be at least 3 times ConstantTable.a(5) wide. The removed
                    // constraint is whichever one is last in the parent's Constraints.
                    parentView.AddConstraint(NSLayoutConstraint.Create(parentView, NSLayoutAttribute.Width, NSLayoutRelation.GreaterThanOrEqual, 1, viewsToConstrain.Length / 2 * ConstantTable.a(5)));
                }

                // First add constraints for the first element
                activeParent.AddConstraints(new[] {
                    NSLayoutConstraint.Create(
                            viewsToConstrain[0],
                            NSLayoutAttribute.Top,
                            NSLayoutRelation.Equal,
                            containerView,
                            NSLayoutAttribute.Top,
                            1,
                            0
                        ),
                     NSLayoutConstraint.Create(
                            viewsToConstrain[0],
                            NSLayoutAttribute.Left,
                            NSLayoutRelation.Equal,
                            containerView,
                            NSLayoutAttribute.Left,
                            1,
                            offset),
                     NSLayoutConstraint.Create(
                            viewsToConstrain[1],
                            NSLayoutAttribute.Top,
                            NSLayoutRelation.Equal,
                            containerView,
                            NSLayoutAttribute.Top,
                            1,
                            0
                        ),
                     NSLayoutConstraint.Create(
                            viewsToConstrain[1],
                            NSLayoutAttribute.Right,
                            NSLayoutRelation.Equal,
                            containerView,
                            NSLayoutAttribute.Right,
                            1,
                            -offset),
                     NSLayoutConstraint.Create(
                            viewsToConstrain[1],
                            NSLayoutAttribute.Left,
                            NSLayoutRelation.Equal,
                            viewsToConstrain[0],
                            NSLayoutAttribute.Right,
                            1,
                            offset)
                    });

                // Now a loop of setting constrains for all elements in between
                for (int i = 2; i < viewsToConstrain.Length - 2; i += 2)
                {
                    // In each middle row, view i sits offset below view i-2 and is inset from the
                    // container's left, while view i+1 sits offset below view i-1 and is inset
                    // from its right. The first pair is pinned to the container's top above, and
                    // the closing block pins the last pair to its bottom. With 6 views the loop
                    // runs only for i = 2; with 2 views one pair is pinned both top and bottom.
                    activeParent.AddConstraints(new[] {
                        NSLayoutConstraint.Create(
                            viewsToConstrain[i],
                            NSLayoutAttribute.Top,
                            NSLayoutRelation.Equal,
                            viewsToConstrain[i - 2],
                            NSLayoutAttribute.Bottom,
                            1,
                            offset
                        ),
                        NSLayoutConstraint.Create(
                            viewsToConstrain[i],
                            NSLayoutAttribute.Left,
                            NSLayoutRelation.Equal,
                            containerView,
                            NSLayoutAttribute.Left,
                            1,
                            offset
                            ),
                        NSLayoutConstraint.Create(
                            viewsToConstrain[i + 1],
                            NSLayoutAttribute.Top,
                            NSLayoutRelation.Equal,
                            viewsToConstrain[i - 1],
                            NSLayoutAttribute.Bottom,
                            1,
                            offset),
                        NSLayoutConstraint.Create(
                            viewsToConstrain[i + 1],
                            NSLayoutAttribute.Right,
                            NSLayoutRelation.Equal,
                            containerView,
                            NSLayoutAttribute.Right,
                            1,
                            -offset
                        )

                    });
                }

                // Finally closing constraints for the last item.
                activeParent.AddConstraints(new[] {
                    NSLayoutConstraint.Create(
                        viewsToConstrain[viewsToConstrain.Length - 2],
                        NSLayoutAttribute.Bottom,
                        NSLayoutRelation.Equal,
                        containerView,
                        NSLayoutAttribute.Bottom,
                        1,
                        -offset),
                    NSLayoutConstraint.Create(
                        viewsToConstrain[viewsToConstrain.Length - 2],
                        NSLayoutAttribute.Left,
                        NSLayoutRelation.Equal,
                        containerView,
                        NSLayoutAttribute.Left,
                        1,
                        offset),
                    NSLayoutConstraint.Create(
                        viewsToConstrain[viewsToConstrain.Length - 1],
                        NSLayoutAttribute.Bottom,
                        NSLayoutRelation.Equal,
                        containerView,
                        NSLayoutAttribute.Bottom,
                        1,
                        -offset),
                    NSLayoutConstraint.Create(
                        viewsToConstrain[viewsToConstrain.Length - 1],
                        NSLayoutAttribute.Right,
                        NSLayoutRelation.Equal,
                        containerView,
                        NSLayoutAttribute.Right,
                        1,
                        -offset)

                });
            }
        }
    }
}
