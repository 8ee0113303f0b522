/*
 * Icon provider that renders through a shared OptionsPanelTabIconProvider and passes its own Tint,
 * so themed buttons built with it draw tinted icons.
 */
namespace SerialDecodingViews
{
    using CoreGraphics;
    using Velbebex.MVVM.Interfaces;
    using Velbebex.MVVM.IoC;
    using Velbebex.Services.Themes;

    public class ThemedIconBaseProvider : ThemedIconBase
    {
        public ThemedIconBaseProvider(string iconName, int width, int height)
            : base(null, null, iconName, width, height)
        {
        }

        protected override CGImage RenderImage(string resourceKey, ThemedIconState state)
        {
            return cache.GetImage(resourceKey, state, this.Tint);
        }

        /// <summary>
        /// Resolved once for the whole class on first use and shared by all instances.
        /// </summary>
        private static readonly OptionsPanelTabIconProvider cache = VelbebexIoC.Default.Resolve<OptionsPanelTabIconProvider>("VelbebexIoC.DefaultInstanceName");
    }
}
