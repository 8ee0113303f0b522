/*
 * The outcome that ShowModal reports when a modal dialog closes.
 */
namespace Velbebex.MVVM.DialogService
{
    public enum Result
    {
        OK,
        Cancel
    }
}
