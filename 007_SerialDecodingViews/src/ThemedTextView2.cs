/*
 * Text view whose text, caret and background colours come from two theme arguments. ApplyColors
 * converts both and applies them at construction, on either property change and after each theme
 * change notice, which is marshalled to the main thread. Dispose ends that subscription. Command
 * shortcuts for cut, copy, paste and select all are routed as actions.
 */
using System;
using AppKit;
using ObjCRuntime;
using Velbebex.MVVM;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
	public class ThemedTextView2 : NSTextView
	{
		private ThemeArgs activeThemeArgs = ThemeArgs.TextBoxForeground;
		private readonly IDisposable themeSubscription;
		private ThemeArgs inactiveThemeArgs = ThemeArgs.TextBoxBackground;
		private NSColor textColor;
		private NSColor backgroundColor;

		public ThemeArgs TextTheme
		{
			get
			{
				return activeThemeArgs;
			}
			set
			{
				activeThemeArgs = value;
				ApplyColors();
			}
		}

		public ThemeArgs BackgroundTheme
		{
			get
			{
				return inactiveThemeArgs;
			}
			set
			{
				inactiveThemeArgs = value;
				ApplyColors();
			}
		}

		public ThemedTextView2()
		{
			this.ApplyColors();
			themeSubscription = Theme.ThemeChanged.Subscribe(delegate(Theme theme)
			{
				// The synchronizer is resolved on each notice, and the colour update is posted to
				// the main thread, where the view's properties are set.
				VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName").InvokeOnMainThread(delegate
				{
					ApplyColors();
				});
			});
		}

		private void ApplyColors()
		{
			textColor = ThemeColorExtensions.ToNSColor(activeThemeArgs);
			backgroundColor = ThemeColorExtensions.ToNSColor(inactiveThemeArgs);
			TextColor = textColor;
			base.BackgroundColor = backgroundColor;
			InsertionPointColor = textColor;
		}

		/// <summary>
		/// The empty override keeps key-up events from reaching the base implementation.
		/// </summary>
		public override void KeyUp(NSEvent theEvent)
		{
		}

		public override bool PerformKeyEquivalent(NSEvent theEvent)
		{
			if (theEvent.Type == NSEventType.KeyDown)
			{
				string text = theEvent.CharactersIgnoringModifiers.ToLower();
				// Device-dependent bits are masked off. The exact match accepts Command alone or
				// with Caps Lock, so Command+Shift+C goes to the base. Lower-casing keeps Caps
				// Lock letters matching.
				NSEventModifierMask modifiers = theEvent.ModifierFlags & NSEventModifierMask.DeviceIndependentModifierFlagsMask;
				if ((modifiers == NSEventModifierMask.CommandKeyMask || modifiers == (NSEventModifierMask.CommandKeyMask | NSEventModifierMask.AlphaShiftKeyMask)) && text != null)
				{
					if (text == "x")
					{
						// A null target sends the action down the responder chain, and returning
						// true ends key-equivalent handling for this event.
						NSApplication.SharedApplication.SendAction(new Selector("cut:"), null, this);
						return true;
					}
					if (text == "c")
					{
						NSApplication.SharedApplication.SendAction(new Selector("copy:"), null, this);
						return true;
					}
					if (text == "v")
					{
						NSApplication.SharedApplication.SendAction(new Selector("paste:"), null, this);
						return true;
					}
					if (text == "a")
					{
						NSApplication.SharedApplication.SendAction(new Selector("selectAll:"), null, this);
						return true;
					}
				}
			}
			return base.PerformKeyEquivalent(theEvent);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				themeSubscription?.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
