/*
 * Builds a 67×67 image-only probe button on ThemedButton3 and binds it to an X1 probe view model.
 * Because the base constructor takes no caption or icon, BindViewModel sets them itself. It
 * attaches a localisation binding for the hardware group's text and assigns the icon name once
 * from the same group. Clicks go to SelectProbe, and the Selected value swaps the probe-specific
 * theme keys and the icon highlight. All three disposable bindings are collected in one
 * CompositeDisposable.
 */
using AppKit;

namespace SerialDecodingViews
{
	public class X1ProbeParentButton : ThemedButton3
	{
		private Velbebex.ViewModels.ChannelOptions.Probes.X1ProbeParentButtonViewModel viewModel;
		/// <summary>
		/// Holds the command, selection and localisation bindings; disposed together in Dispose.
		/// </summary>
		private readonly System.Reactive.Disposables.CompositeDisposable disposables = new System.Reactive.Disposables.CompositeDisposable();

		public X1ProbeParentButton(Velbebex.ViewModels.ChannelOptions.Probes.X1ProbeParentButtonViewModel viewModel)
		{
			this.viewModel = viewModel;

			this.Initialise();
			this.BindViewModel();
		}

		#region Initialisation

		void Initialise()
		{
			this.TranslatesAutoresizingMaskIntoConstraints = false;
			this.ImageSize = new CoreGraphics.CGSize(16, 15);
			this.BorderWidth = 0;
			this.AddConstraints(new[] {
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, 67),
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 67)
			});
			this.ImagePosition = AppKit.NSCellImagePosition.ImageOnly;
			this.Font = AppFonts.SystemFontExtraSmall;
		}

		#endregion // Initialisation


		void BindViewModel()
		{
			this.disposables.Add(CommandBindingExtensions.BindCommand(this, this.viewModel.SelectProbe));

			// Applies the current selection before attaching, so the initial theme is correct
			// without waiting for a change.
			this.ApplySelection(this.viewModel.Selected);
			this.disposables.Add(
				Velbebex.MVVM.Base.ViewModelBaseExtensions.AttachMethodUp(this.viewModel,
															   () => this.viewModel.Selected, this.ApplySelection));

			// Localize returns a disposable, which is kept here so the localisation binding ends
			// with the button.
			this.disposables.Add(Velbebex.MVVM.Cocoa.CocoaLocalisationExtensions.Localize(this, Velbebex.Helpers.Probes.HardwareGroupLocalizations.ToResourceString(this.viewModel.HardwareGroup)));
			// The icon name is read once here; nothing shown here updates it if HardwareGroup
			// changes later.
			this.IconName = Velbebex.Helpers.Probes.HardwareGroupLocalizations.ToImageResourceString(this.viewModel.HardwareGroup);
		}


		void ApplySelection(bool isSelected)
		{
			// Set in both branches, so the highlight always follows the selection.
			this.IconHighlighted = isSelected;
			if (isSelected)
			{
				this.BackgroundTheme = Velbebex.Services.Themes.ThemeArgs.ProbeButtonSelectedBorder;
				this.TextTheme = Velbebex.Services.Themes.ThemeArgs.ProbeButtonSelectedIcon;
				this.BorderTheme = Velbebex.Services.Themes.ThemeArgs.ProbeButtonSelectedBorder;
			}
			else
			{
				this.BackgroundTheme = Velbebex.Services.Themes.ThemeArgs.ProbeButtonBorder;
				this.TextTheme = Velbebex.Services.Themes.ThemeArgs.ProbeButtonIcon;
				this.BorderTheme = Velbebex.Services.Themes.ThemeArgs.ProbeButtonBorder;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Releases all three bindings; the base dispose still runs afterwards on both
				// paths.
				this.disposables.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
