/*
 * Icon provider that sends every render request to a shared ContextHelpIconProvider with a null
 * tint, leaving colouring to that provider.
 */
namespace SerialDecodingViews
{
    using CoreGraphics;
    using Velbebex.Common.Types.Drawing;
    using Velbebex.MVVM.IoC;
    using Velbebex.Services.Themes;
    using AppKit;

    public class ThemedIconProvider2 : ThemedIconBase
    {
        public ThemedIconProvider2(string iconName, int width, int height)
            : base(null, null, iconName, width, height)
        {
        }

        protected override CGImage RenderImage(string resourceKey, ThemedIconState state)
        {
            return cache.GetImage(resourceKey, state, default(Color?));
        }

        /// <summary>
        /// Static, so it is resolved only once and every instance shares it.
        /// </summary>
        private static readonly ContextHelpIconProvider cache = VelbebexIoC.Default.Resolve<ContextHelpIconProvider>("VelbebexIoC.DefaultInstanceName");
    }
}
