/*
 * Names the states a splitter handle can report, from press to release.
 */
namespace Velbebex.Common.Types.Views
{
    public enum SplitterHandleState
    {
        Pressed,
        Starting,
        Dragging,
        Changed,
        Finished,
        Released,
    }
}
