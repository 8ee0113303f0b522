using Velbebex.Services.FeatureFlagging;

namespace Velbebex.Common.Types.Oem
{
    /// <summary>
    /// Which optional features this build supports. No OEM assembly is present here, so a feature
    /// is supported as its feature flag says, or else as the caller's default.
    /// </summary>
    public static class AppFeatures
    {
        public static bool FeatureSupported(string feature, bool defaultValue)
        {
            return FeatureFlag.IsEnabled(feature, defaultValue);
        }
    }
}
