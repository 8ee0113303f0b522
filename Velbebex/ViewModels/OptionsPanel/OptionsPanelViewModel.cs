using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The options panel of the main window: it shows one option's view model at a time, or none.
    /// </summary>
    public class OptionsPanelViewModel : ViewModelBase
    {
        private ViewModelBase currentOption;

        public OptionsPanelViewModel()
        {
            Close = new ActionCommand(() => CurrentOption = null);
        }

        public ViewModelBase CurrentOption
        {
            get => currentOption;
            private set => SetProperty(ref currentOption, value);
        }

        public ICommand Close { get; }

        public void Show(ViewModelBase option)
        {
            CurrentOption = option;
        }
    }
}
