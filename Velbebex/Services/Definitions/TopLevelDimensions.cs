namespace Velbebex.Services.Definitions
{
    /// <summary>
    /// The sizes of the main window's top-level parts.
    /// </summary>
    public static class TopLevelDimensions
    {
        /// <summary>
        /// The width of the properties panel down the side of the main window.
        /// </summary>
        public const float PropertiesPanelWidth = 200;
    }
}
