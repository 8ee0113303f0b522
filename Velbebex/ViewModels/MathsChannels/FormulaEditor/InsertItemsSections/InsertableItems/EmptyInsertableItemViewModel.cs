namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems
{
    /// <summary>
    /// A blank cell among the insertable items: it inserts nothing.
    /// </summary>
    public class EmptyInsertableItemViewModel : InsertableItemViewModel
    {
        public EmptyInsertableItemViewModel()
            : base(string.Empty, null)
        {
        }
    }
}
