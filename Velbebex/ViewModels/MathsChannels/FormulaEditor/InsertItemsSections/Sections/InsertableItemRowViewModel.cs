/*
 * Wraps one row of insertable item buttons as a read-only list fixed at construction.
 */
using System.Collections.Generic;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections
{
    /// <summary>
    /// A row of insertable items.
    /// </summary>
    public class InsertableItemRowViewModel : ViewModelBase
    {
        public InsertableItemRowViewModel(IReadOnlyList<InsertableItemViewModel> insertableItems)
        {
            InsertableItems = insertableItems;
        }

        /// <summary>
        /// The sections container puts all of a section's items in one row, so this can hold any
        /// number of items, including none.
        /// </summary>
        public IReadOnlyList<InsertableItemViewModel> InsertableItems { get; }
    }
}
