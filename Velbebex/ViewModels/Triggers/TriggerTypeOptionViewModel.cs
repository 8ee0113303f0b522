using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.DialogService;
using Velbebex.MVVM.IoC;

namespace Velbebex.ViewModels.Triggers
{
    /// <summary>
    /// The trigger type in the trigger panel; BrowseTriggersCommand opens the window of types to
    /// pick another.
    /// </summary>
    public class TriggerTypeOptionViewModel : TriggerPropertyViewModelBase
    {
        public TriggerTypeOptionViewModel(TriggerModel model)
            : base(model)
        {
            BrowseTriggersCommand = new ActionCommand(Browse);
        }

        /// <summary>
        /// The name of the current type.
        /// </summary>
        public string CurrentTrigger => Model.Type.ToString();

        public ICommand BrowseTriggersCommand { get; }

        private void Browse()
        {
            using (var selection = new TriggerTypeSelectionOptionViewModel(Model))
                VelbebexIoC.Default.Resolve<IDialogService>().ShowModal(selection);
        }
    }
}
