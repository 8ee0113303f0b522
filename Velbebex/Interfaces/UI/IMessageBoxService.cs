namespace Velbebex.Interfaces.UI
{
    /// <summary>
    /// A platform's message boxes. Nothing in the code asks anything of one: messages are shown
    /// through the dialog service.
    /// </summary>
    public interface IMessageBoxService
    {
    }
}
