/*
 * Picks one of two binding strategies from a mode at construction and forwards every button and
 * layout request to it, so the cell type and constraint mode are chosen once per selector. The
 * view model and limit are handed to the strategy and not kept here.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using AppKit;
using Velbebex.MVVM.Base;

namespace SerialDecodingViews
{
    public class BindingSelector<TViewModel> where TViewModel : ViewModelBase
    {
        /// <summary>
        /// Set once in the constructor; both CreateBinding and GetConstraints go through it.
        /// </summary>
        private BindingStrategy<TViewModel> strategy;

        public BindingSelector(TViewModel viewModel, BindingMode mode, int limit = Int32.MaxValue)
        {
            switch (mode)
            {
                // Every mode other than Constrained, Direct included, lands in this branch.
                default:
                    this.strategy = new DirectBindingStrategy<TViewModel>(viewModel, limit);
                    break;

                case BindingMode.Constrained:
                    this.strategy = new ConstrainedBindingStrategy<TViewModel>(viewModel, limit);
                    break;
            }
        }

        internal ThemedButton2 CreateBinding(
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
            // All arguments pass through unchanged, so the defaults declared here are the ones the
            // strategy receives.
            return strategy.CreateBinding(command, enabledPathExpression, accessibilityLabel, controlText, controlTitleFun, tooltipFun, focusable, alwaysFocused, isDefaultAction, accessibilityRow, accessibilityColumn);
        }

        internal NSLayoutConstraint[] GetConstraints(NSView view, NSView[] subviews)
        {
            // The limit given to the constructor reaches the grid factory through this call.
            return strategy.CreateConstraints(view, subviews);
        }
    }
}
