using Velbebex.MVVM.DialogService;

namespace Velbebex.Services.EventPublishers
{
    /// <summary>
    /// Published when the dialog over the dimmed main window closes, with how it closed.
    /// </summary>
    public class LightboxClosingEvent
    {
        private LightboxClosingEvent(Result result)
        {
            Result = result;
        }

        public Result Result { get; }

        public static LightboxClosingEvent CreateClosingEvent(Result result)
        {
            return new LightboxClosingEvent(result);
        }
    }
}
