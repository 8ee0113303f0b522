using System;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
	public partial class BorderView
	{
		/// <summary>
		/// A one-point border on the given edges, redrawn when the theme changes.
		/// </summary>
		public BorderView (BorderEdges edges)
		{
			TranslatesAutoresizingMaskIntoConstraints = false;
			this.edges = edges;
			this.borderWidth = 1;
			this.synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer> ("VelbebexIoC.DefaultInstanceName");
			this.themeSubscription = Velbebex.Services.Themes.Theme.ThemeChanged.Subscribe (OnThemeChanged);
		}
	}
}
