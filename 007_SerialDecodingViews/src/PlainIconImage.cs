/*
 * Shows a themed icon rendered by an up/down provider that is resolved once and shared by every
 * instance; no tint is passed, so setting Tint never changes the drawn image.
 */
using CoreGraphics;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
	public class PlainIconImage : ThemedIconBase
	{
		public PlainIconImage(string iconName, int width, int height)
			: base(null, null, iconName, width, height)
		{
		}

		private static readonly UpDownIconProvider iconProvider = VelbebexIoC.Default.Resolve<UpDownIconProvider>("VelbebexIoC.DefaultInstanceName");

		protected override CGImage RenderImage(string iconName, ThemedIconState state)
		{
			return iconProvider.GetImage(iconName, state, default(Color?));
		}
	}
}
