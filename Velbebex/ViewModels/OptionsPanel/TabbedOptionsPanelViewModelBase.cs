using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// An options panel of several tabs: TabSelected is told the name of the tab the user picks,
    /// and SelectedTab holds it.
    /// </summary>
    public abstract class TabbedOptionsPanelViewModelBase : ViewModelBase
    {
        private string selectedTab;

        protected TabbedOptionsPanelViewModelBase()
        {
            TabSelected = new ActionCommand<string>(tab => SelectedTab = tab);
        }

        public ICommand TabSelected { get; }

        public string SelectedTab
        {
            get => selectedTab;
            private set => SetProperty(ref selectedTab, value);
        }
    }
}
