using Velbebex.Interfaces.UI.UIMessages;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Keyboard;

namespace Velbebex.Services
{
    /// <summary>
    /// Registers the application services that do not depend on the platform.
    /// </summary>
    public static class Bootstrap
    {
        public static void RegisterTypes()
        {
            VelbebexIoC.Default.Register<IKeyboardService, KeyboardService>();
            VelbebexIoC.Default.Register<IMessageService, MessageService>();
        }
    }
}
