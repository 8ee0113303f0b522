namespace Velbebex.ViewModels.Base
{
    /// <summary>
    /// A data source offered as a choice, by its name.
    /// </summary>
    public abstract class DataSourceItemViewModel : SynchronizedChoiceItemViewModelBase
    {
        protected DataSourceItemViewModel(string name) : base(name)
        {
        }
    }
}
