using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Base
{
    /// <summary>
    /// One choice of a set shown as a grid of buttons: its name, whether it is the chosen one and
    /// whether it can be chosen; Select chooses it.
    /// </summary>
    public abstract class SynchronizedChoiceItemViewModelBase : ViewModelBase
    {
        private string name;
        private bool isSelected;
        private bool isEnabled = true;

        protected SynchronizedChoiceItemViewModelBase(string name)
        {
            this.name = name;
            Select = new ActionCommand(OnSelect, () => IsEnabled);
        }

        public string Name
        {
            get => name;
            protected set => SetProperty(ref name, value);
        }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        public ICommand Select { get; }

        protected abstract void OnSelect();
    }
}
