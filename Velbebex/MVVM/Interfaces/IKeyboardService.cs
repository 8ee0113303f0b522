namespace Velbebex.MVVM.Interfaces
{
    /// <summary>
    /// Runs what a key combination typed in the main window stands for.
    /// </summary>
    public interface IKeyboardService
    {
        void HandleKeySequence(string keySequence);
    }
}
