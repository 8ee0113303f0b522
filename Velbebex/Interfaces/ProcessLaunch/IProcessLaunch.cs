/*
 * Declares an interface with no members, so any class can implement it.
 */
namespace Velbebex.Interfaces.ProcessLaunch
{
    public interface IProcessLaunch
    {
    }
}
