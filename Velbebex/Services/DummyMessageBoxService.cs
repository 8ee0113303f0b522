using Velbebex.Interfaces.UI;

namespace Velbebex.Services
{
    /// <summary>
    /// The message box service the Mac front end registers: it shows nothing itself.
    /// </summary>
    public class DummyMessageBoxService : IMessageBoxService
    {
    }
}
