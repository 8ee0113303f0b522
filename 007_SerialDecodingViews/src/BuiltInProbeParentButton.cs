/*
 * Shows one probe choice as a fixed 67×67 image-only button, with its caption and icon taken from
 * the view model's hardware group. The constructor sets the layout first and then binds to the
 * view model. Clicks go to the SelectProbe command, and the Selected value chooses between the
 * normal and selected theme keys. Both subscriptions live in one CompositeDisposable that is
 * released on managed disposal.
 */
using AppKit;

namespace SerialDecodingViews
{
	public class BuiltInProbeParentButton : ThemedButton
	{
		private Velbebex.ViewModels.ChannelOptions.Probes.BuiltInOrIntelligentProbeParentButtonViewModel viewModel;

		/// <summary>
		/// Owns the command binding and the Selected subscription, so both are released together in
		/// Dispose.
		/// </summary>
		private readonly System.Reactive.Disposables.CompositeDisposable disposables = new System.Reactive.Disposables.CompositeDisposable();

		public BuiltInProbeParentButton(Velbebex.ViewModels.ChannelOptions.Probes.BuiltInOrIntelligentProbeParentButtonViewModel viewModel) : base(Velbebex.Helpers.Probes.HardwareGroupLocalizations.ToResourceString(viewModel.HardwareGroup), viewModel.IconResourceId)
		{
			// Autoresizing translation is turned off so the width and height constraints added in
			// Initialise decide the size.
			this.TranslatesAutoresizingMaskIntoConstraints = false;
			this.viewModel = viewModel;
			this.Initialise();
			this.BindViewModel();
		}

		#region Initialisation
		void Initialise() {
			this.ImagePosition = AppKit.NSCellImagePosition.ImageOnly;
			this.AddConstraints(new[] {
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, 67),
				NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 67),
			});
			this.ImageWidth = 48;
			this.ImageHeight = 32;
			this.Font = AppFonts.SystemFontExtraSmall;
			this.BorderWidth = 0;
		}
		#endregion // Initialisation

		void BindViewModel() {
			this.disposables.Add(CommandBindingExtensions.BindCommand(this, this.viewModel.SelectProbe));
			// Theming for the current value is applied before attaching, so the button starts in
			// the right state even if the attachment only reports later changes.
			this.ApplySelection(this.viewModel.Selected);
			this.disposables.Add(
				Velbebex.MVVM.Base.ViewModelBaseExtensions.
					AttachMethodUp(this.viewModel, () => this.viewModel.Selected, this.ApplySelection)
			);
		}


		void ApplySelection(bool isSelected)
		{
			if (isSelected)
			{
				// Border and background share the same key in each state; with BorderWidth 0 the
				// border adds no visible edge.
				this.BorderTheme = Velbebex.Services.Themes.ThemeArgs.ButtonSelectedBackground;
				this.IconTheme = Velbebex.Services.Themes.ThemeArgs.ButtonSelectedForeground;
				this.BackgroundTheme = Velbebex.Services.Themes.ThemeArgs.ButtonSelectedBackground;
			}
			else
			{
				this.BorderTheme = Velbebex.Services.Themes.ThemeArgs.ButtonBackground;
				this.IconTheme = Velbebex.Services.Themes.ThemeArgs.ButtonForeground;
				this.BackgroundTheme = Velbebex.Services.Themes.ThemeArgs.ButtonBackground;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Subscriptions are released only on the managed path, not when called from a
				// finalizer.
				this.disposables.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
