/*
 * Holds a section's title key, its rows of insertable items and whether it may collapse, all fixed
 * by the constructor.
 */
using System.Collections.Generic;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections
{
    /// <summary>
    /// A titled section of insertable items, in rows.
    /// </summary>
    public class InsertSectionViewModel : ViewModelBase
    {
        public InsertSectionViewModel(string titleResourceId, IReadOnlyList<InsertableItemRowViewModel> items, bool collapsible)
        {
            TitleResourceId = titleResourceId;
            Items = items;
            Collapsible = collapsible;
        }

        public string TitleResourceId { get; }

        public IReadOnlyList<InsertableItemRowViewModel> Items { get; }

        /// <summary>
        /// The sections container builds every section with false here, with all of its items in a
        /// single row.
        /// </summary>
        public bool Collapsible { get; }
    }
}
