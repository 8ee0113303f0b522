using Velbebex.Interfaces.WindowServices;

namespace Velbebex.Interop.MacOSX
{
    /// <summary>
    /// Registered by the bootstrap; nothing in the code calls on it yet.
    /// </summary>
    public sealed class MainWindowRaiseService : IMainWindowRaiseService
    {
    }
}
