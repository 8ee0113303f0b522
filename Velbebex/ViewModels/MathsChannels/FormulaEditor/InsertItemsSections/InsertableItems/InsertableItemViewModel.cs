using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems
{
    /// <summary>
    /// A button that inserts its text into the formula; its caption is the key of its text, which
    /// shows as itself where no string table holds it.
    /// </summary>
    public class InsertableItemViewModel : ViewModelBase
    {
        public InsertableItemViewModel(string displayedTextResourceId, Action insert)
        {
            DisplayedTextResourceId = displayedTextResourceId;
            Insert = new ActionCommand(insert);
        }

        public string DisplayedTextResourceId { get; }

        public ICommand Insert { get; }
    }
}
