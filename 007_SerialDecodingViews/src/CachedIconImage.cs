using CoreGraphics;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
	public class CachedIconImage : ThemedIconBase
	{
		public CachedIconImage(string iconName, int width, int height)
			: base(null, null, iconName, width, height)
		{
		}

		private static readonly ThemedCGImageIconProvider iconProvider = global::Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<ThemedCGImageIconProvider>("VelbebexIoC.DefaultInstanceName");

		/// <summary>
		/// Renders through the shared themed provider, passing Tint so an optional
		/// colour reaches the image.
		/// </summary>
		protected override CGImage RenderImage(string iconName, ThemedIconState state)
		{
			return iconProvider.GetImage(iconName, state, base.Tint);
		}
	}
}
