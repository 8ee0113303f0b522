/*
 * Creates squared-outline command cells and grid constraints marked with the Direct mode, all tied
 * to one view model fixed at construction. Apart from the stored view model and limit it keeps no
 * state, so one instance can create any number of cells and constraint sets.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using AppKit;
using Velbebex.MVVM.Base;

namespace SerialDecodingViews
{
    public class DirectBindingStrategy<TViewModel> : BindingStrategy<TViewModel>, IConstraintFactory where TViewModel : ViewModelBase
    {
        private TViewModel viewModel;

        /// <summary>
        /// Required here, with no default; it is passed only to the grid factory.
        /// </summary>
        private Int32 limit;

        public DirectBindingStrategy(TViewModel viewModel, Int32 limit)
        {
            this.viewModel = viewModel;

            this.limit = limit;
        }

        public ThemedButton2 CreateBinding(
            ICommand command,
            Expression<Func<TViewModel, bool>> enabledPathExpression,
            string accessibilityLabel,
            string controlText                   = null,
            Func<string, string> controlTitleFun = null,
            Func<string, string> tooltipFun      = null,
            bool focusable                       = true,
            bool alwaysFocused                   = false,
            bool isDefaultAction                 = false,
            int accessibilityRow                 = -1,
            int accessibilityColumn              = -1
        )
        {
            // Each call returns a new cell bound to the same view model, and that cell keeps its
            // own subscriptions until it is disposed.
            return new PropertyCommandBinding<TViewModel>( viewModel, command, enabledPathExpression, accessibilityLabel, controlText, controlTitleFun, tooltipFun, focusable, alwaysFocused, isDefaultAction, accessibilityRow, accessibilityColumn);
        }

        public NSLayoutConstraint[] CreateConstraints(NSView view, NSView[] subviews)
        {
            // The layout differs from the constrained strategy only by the mode passed here.
            return GridConstraintFactory.CreateGridConstraints(view, subviews, this.limit, BindingMode.Direct);
        }
    }
}
