/*
 * Contract for a strategy that creates command buttons one call at a time and, through
 * IConstraintFactory, lays them out. It is typed by the view model that the enabled expression
 * reads.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace SerialDecodingViews
{
    /// <summary>
    /// Makes the command buttons of a BindingSelector and lays them out.
    /// </summary>
    public interface BindingStrategy<TViewModel> : IConstraintFactory where TViewModel : ViewModelBase
    {
        /// <summary>
        /// Returns the button for one command. enabledPathExpression selects the view-model bool
        /// that enables it. controlTitleFun and tooltipFun each map a string to the text shown.
        /// </summary>
        ThemedButton2 CreateBinding(
            ICommand command,
            Expression<Func<TViewModel, bool>> enabledPathExpression,
            string accessibilityLabel,
            string controlText,
            Func<string, string> controlTitleFun,
            Func<string, string> tooltipFun,
            bool focusable,
            bool alwaysFocused,
            bool isDefaultAction,
            int accessibilityRow,
            int accessibilityColumn);
    }
}
