using Velbebex.MVVM.Base;

namespace Velbebex.Services.EventPublishers
{
    /// <summary>
    /// Published when a dialog opens over the dimmed main window.
    /// </summary>
    public class LightboxOpeningEvent
    {
        public LightboxOpeningEvent(ViewModelBase dialogViewModel)
        {
            DialogViewModel = dialogViewModel;
        }

        public ViewModelBase DialogViewModel { get; }
    }
}
