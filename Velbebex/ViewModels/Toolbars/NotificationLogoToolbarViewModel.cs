using System.Globalization;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Toolbars
{
    /// <summary>
    /// The logo at the right of the toolbar tray, with a button showing how many updates are
    /// waiting; the button shows only while there are some. No update check runs here, so none
    /// are waiting.
    /// </summary>
    public class NotificationLogoToolbarViewModel : ViewModelBase
    {
        private int updateCount;

        public bool IsNotificationButtonVisible => updateCount > 0;

        public string NumberOfUpdates => updateCount.ToString(CultureInfo.CurrentCulture);

        public ICommand OnClick { get; } = new ActionCommand(null);
    }
}
