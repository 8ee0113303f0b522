namespace Velbebex.Interfaces.Analytics
{
    /// <summary>
    /// What the analytics events say about the machine and the main window.
    /// </summary>
    public interface IEnvironment
    {
        string CharacterSet { get; }

        string FlashVersion { get; }

        string IpAddress { get; }

        bool? JavaEnabled { get; }

        string LanguageCode { get; }

        uint ScreenColorDepth { get; }

        uint ScreenHeight { get; }

        uint ScreenWidth { get; }

        uint ViewportHeight { get; }

        uint ViewportWidth { get; }
    }
}
