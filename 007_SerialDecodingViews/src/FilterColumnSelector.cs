/*
 * Presents the filter column-setup view model as an AutoCompleteButton, passing three false flags
 * and 95 to the base constructor and adding no behavior of its own.
 */
using Velbebex.ViewModels.Controls;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter;

namespace SerialDecodingViews
{
    internal sealed class FilterColumnSelector : AutoCompleteButton
    {
        public FilterColumnSelector(SerialDecodingTableFilterColumnSetupViewModel serialDecodingTableFilterColumnSetupViewModel)
            : base(serialDecodingTableFilterColumnSetupViewModel, false, false, false, 95)
        {
        }
    }
}
