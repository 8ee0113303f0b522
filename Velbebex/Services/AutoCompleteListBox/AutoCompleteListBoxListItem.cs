namespace Velbebex.Services.AutoCompleteListBox
{
    /// <summary>
    /// An entry of an auto-complete list, shown by its name.
    /// </summary>
    public class AutoCompleteListBoxListItem
    {
        public AutoCompleteListBoxListItem(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
