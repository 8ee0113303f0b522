namespace Velbebex.ViewModels.Services.Lifetime
{
    /// <summary>
    /// The application's lifetime as the view models see it.
    /// </summary>
    public interface IApplicationModel
    {
        /// <summary>
        /// Asks the application to quit.
        /// </summary>
        void Exit();

        /// <summary>
        /// Shuts the view models down.
        /// </summary>
        void Shutdown();
    }
}
