namespace Velbebex.Services.OptionsPanel
{
    /// <summary>
    /// The main window's options panel, as views outside it see it.
    /// </summary>
    public interface IOptionsPanelService
    {
        /// <summary>
        /// Closes the option the panel shows, if any.
        /// </summary>
        void Close();
    }
}
