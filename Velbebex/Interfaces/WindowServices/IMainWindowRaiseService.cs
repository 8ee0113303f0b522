/*
 * Declares no members, so implementing it requires nothing.
 */
namespace Velbebex.Interfaces.WindowServices
{
    public interface IMainWindowRaiseService
    {
    }
}
