/*
 * Text field cell whose text and background colours come from two theme settings. They are
 * converted to NSColor at construction, in each setter, and on the main thread after each theme
 * change. The theme subscription is released in Dispose.
 */
using System;
using AppKit;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
	public class ThemedTextFieldCell : NSTextFieldCell
	{
		private readonly IDisposable _themeObservable;
		private NSColor _color;
		private ThemeArgs _textThemeArgs = (ThemeArgs)ConstantTable.a(12);
		private NSColor _backcolor;
		private ThemeArgs _backthemeArgs = (ThemeArgs)ConstantTable.a(10);

		public ThemedTextFieldCell()
		{
			UpdateColors();
			
			// The subscription is made after the initial colours are applied, so the cell is
			// coloured before any theme event.
			_themeObservable = Theme.ThemeChanged.Subscribe(ThemeChanged);
		}

		public ThemeArgs TextTheme
		{
			get => _textThemeArgs;
			set
			{
				_textThemeArgs = value;
				UpdateColors();
			}
		}


		public ThemeArgs BackgroundTheme
		{
			get => _backthemeArgs ;
			set
			{
				_backthemeArgs = value;
				UpdateColors();
			}
		}
		
		private void UpdateColors()
		{
			_color = ThemeColorExtensions.ToNSColor(_textThemeArgs);
			_backcolor = ThemeColorExtensions.ToNSColor(_backthemeArgs);
			// Both colours are reapplied together, so changing either setter refreshes text and
			// background.
			BackgroundColor = _backcolor;
			TextColor = _color;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_themeObservable?.Dispose();
			}
			
			base.Dispose(disposing);
		}

		private void ThemeChanged(Theme theme)
		{
			// UpdateColors is queued on the main thread through the resolved synchronizer.
			VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName").InvokeOnMainThread(UpdateColors);
		}
	}
}
