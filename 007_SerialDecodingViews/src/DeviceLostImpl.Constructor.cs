using System;
using AppKit;
using CoreGraphics;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Dialogs;

namespace SerialDecodingViews
{
	public partial class DeviceLostImpl
	{
		/// <summary>
		/// Shows the lost device and the recovery stage the view model reports, in the theme's
		/// colours.
		/// </summary>
		public DeviceLostImpl(DeviceLostViewModel viewModel)
			: base(new CGRect(0, 0, 0, 0), _windowMask, NSBackingStore.Buffered, false)
		{
			_viewModel = viewModel;
			SetupComponents();
			SetupBindings();
			SetTheme();
			_disposables.Add(Theme.ThemeChanged.Subscribe(OnThemeChanged));
		}
	}
}
