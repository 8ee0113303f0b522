using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// The notice that usage statistics may be shared: open until closed.
    /// </summary>
    public class UsageStatisticsNotificationViewModel : ViewModelBase
    {
        private bool dialogOpen = true;

        public UsageStatisticsNotificationViewModel()
        {
            CloseCommand = new ActionCommand(() => DialogOpen = false);
        }

        public bool DialogOpen
        {
            get => dialogOpen;
            private set => SetProperty(ref dialogOpen, value);
        }

        public ICommand CloseCommand { get; }
    }
}
