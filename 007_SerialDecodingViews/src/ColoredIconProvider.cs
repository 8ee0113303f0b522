/*
 * Supplies icon images to themed controls by forwarding each render request to a shared
 * TitleBarIconProvider with no tint colour.
 */
namespace SerialDecodingViews
{
    using CoreGraphics;
    using Velbebex.Common.Types.Drawing;
    using Velbebex.MVVM.IoC;
    using Velbebex.Services.Themes;

    public class ColoredIconProvider : ThemedIconBase
    {
        public ColoredIconProvider(string iconName, int width, int height)
            : base(null, null, iconName, width, height)
        {
        }

        protected override CGImage RenderImage(string resourceKey, ThemedIconState state)
        {
            return cache.GetImage(resourceKey, state, default(Color?));
        }

        /// <summary>
        /// Static, so it is resolved from the container once, on first use of this class, and
        /// shared by every instance.
        /// </summary>
        private static readonly TitleBarIconProvider cache = VelbebexIoC.Default.Resolve<TitleBarIconProvider>("VelbebexIoC.DefaultInstanceName");
    }
}
