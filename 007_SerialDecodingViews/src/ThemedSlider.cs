/*
 * Slider whose fill colour follows a theme setting. Colours are recomputed at construction, in
 * each theme setter, and on the main thread after every theme change. Clicks and vertical scroll
 * deltas are raised as events instead of moving the slider.
 */
using System;
using AppKit;
using Velbebex.Helpers.Extensions;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
	public class ThemedSlider : NSSlider
	{
		/// <summary>
		/// Theme subscription, kept so Dispose can end it.
		/// </summary>
		private readonly IDisposable _themeObservable;
		private ThemeArgs _trackThemeArgs = (ThemeArgs)ConstantTable.a(201);
		private NSColor _trackColour;
		private ThemeArgs _fillTrackThemeArgs = (ThemeArgs)ConstantTable.a(194);
		private NSColor _fillTrackColour;

		public event Action<float> ScrollDelta;

		public event Action Clicked;

		public ThemedSlider()
		{
			UpdateColors();

			// Subscribing after UpdateColors means the initial colours are set before any theme
			// event arrives.
			_themeObservable = Theme.ThemeChanged.Subscribe(ThemeChanged);
		}
		
		public override void MouseDown(NSEvent theEvent)
		{
			base.MouseDown(theEvent);
			Clicked?.Invoke();
		}

		public ThemeArgs TrackTheme
		{
			get => _trackThemeArgs;
			set
			{
				_trackThemeArgs = value;
				UpdateColors();
			}
		}

		public ThemeArgs FillTrackTheme
		{
			get => _fillTrackThemeArgs;
			set
			{
				_fillTrackThemeArgs = value;
				UpdateColors();
			}
		}
		
		private void UpdateColors()
		{
			_trackColour = ThemeColorExtensions.ToNSColor(_trackThemeArgs);
			_fillTrackColour = ThemeColorExtensions.ToNSColor(_fillTrackThemeArgs);
			
			// Only the fill colour is pushed to the slider; _trackColour is computed but not
			// assigned here.
			TrackFillColor = _fillTrackColour;
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_themeObservable?.Dispose();
			}

			base.Dispose(disposing);
		}
		
		public override void ScrollWheel(NSEvent theEvent)
		{
			// The base is not called, so the slider ignores the wheel itself; subscribers get the
			// raw vertical delta.
			ScrollDelta?.Invoke((float) theEvent.ScrollingDeltaY);
		}

		private void ThemeChanged(Theme theme)
		{
			// A synchronizer is resolved on each event, and UpdateColors is queued to the main
			// thread because it sets view properties.
			VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName").InvokeOnMainThread(UpdateColors);
		}
	}
}
