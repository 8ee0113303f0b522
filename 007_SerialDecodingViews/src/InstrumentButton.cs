using System;
using System.Reactive.Disposables;

using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;

using Velbebex.ViewModels.Instruments;

namespace SerialDecodingViews
{
	sealed class InstrumentButton : ThemedButton3
	{
		readonly InstrumentsSelectionItemViewModel     provider_;
		readonly CompositeDisposable                   subscriptions_ = new CompositeDisposable();

		//
		// Invariants
		//
		readonly CGSize  IMAGE_SIZE_ = new CGSize(ConstantTable.GetSingle(23), ConstantTable.GetSingle(89));

		public InstrumentButton(InstrumentsSelectionItemViewModel provider)
		{
			provider_ = provider;

			SetupProperties     ();
			SetupSubscriptions  ();
			// Runs only after the subscriptions exist, so any change notification it raises
			// reaches HandleCommandChanged and sets the initial selected look.
			provider_.Invalidate();
		}

		void SetupProperties()
		{
			TranslatesAutoresizingMaskIntoConstraints = false;

			//
			// Button properties.
			//
			ImageSize   = IMAGE_SIZE_;
			ImagePosition = NSCellImagePosition.ImageAbove;
			Font          = AppFonts.SystemFontExtraSmall;
			BorderWidth   = 0;
			// IconName is built from the instrument name, so every instrument needs a matching icon
			// resource under this key.
			IconName       = $"IconsImages.Instruments_{ provider_.Instrument }_alpha_216x136";

			//
			// Set up localisable text for the button.
			//
			subscriptions_.Add(this.Localize($"Toolbars.Instruments{ provider_.Instrument }Label"));

			//
			// The NSButton sizes itself like crazy! To make it *less* crazy lock it into a fixed size.
			//
			AddConstraints(new NSLayoutConstraint[]
			{
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Width,  NSLayoutRelation.Equal, 1, ConstantTable.GetInt32(67)),
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ConstantTable.GetInt32(67))
			});
		}

		void SetupSubscriptions()
		{
			//
			// Establish the list of subscriptions that -This- view port needs to be
			// subscribed to:
			//
			// - Subscribe to the view model selection change notifications so that if
			//   anything changes here, our state is always properly updated.
			//
			subscriptions_.Add(provider_.AttachMethodUp(() => provider_.IsSelected, HandleCommandChanged));
			// This binding makes a click run provider_.Select; disposing it with the other
			// subscriptions ends that link.
			subscriptions_.Add((IDisposable)CommandBindingExtensions.BindCommand(this, provider_.Select));
		}

		/// <summary>
		/// The argument is the IsSelected value, not command executability; true gives the border
		/// and the selected shadow and icon.
		/// </summary>
		void HandleCommandChanged(bool executable)
		{
			IconHighlighted           = executable;
			BackgroundTheme = executable ? ThemeArgs.SelectedButtonShadow : ThemeArgs.ButtonShadow;
			TextTheme           = executable ? ThemeArgs.SelectedButtonIcon : ThemeArgs.ButtonIcon;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Releasing the subscriptions here stops view-model notifications and localisation
				// updates from touching a disposed button.
				subscriptions_.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
