/*
 * Builds a small panel with an "Add" heading above a row of two buttons, one for adding a scope
 * view and one for adding a spectrum view. The constructor creates the subviews and Auto Layout
 * constraints, then binds localized text and view-model commands to them, and only then calls
 * Invalidate on the view model. The controls and the subscriptions returned by Localize and
 * BindCommand all go into one CompositeDisposable, which is released when the panel is disposed.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Viewports.ViewsOptionsPanel;
namespace SerialDecodingViews {
	public class AddViewsPanel : NSView {
		readonly AddViewsViewModel viewModel;
		ThemedTextField2 titleLabel;
		ThemedButton3 scopeButton;
		ThemedButton3 spectrumButton;
		readonly CompositeDisposable disposables = new CompositeDisposable();
		/// <summary>
		/// The order matters: Bind reads the control fields, so CreateLayout must run first.
		/// </summary>
		public AddViewsPanel(AddViewsViewModel viewModel) {
			this.viewModel = viewModel;
			CreateLayout();
			Bind();
			viewModel.Invalidate();
		}
		void CreateLayout() {
			TranslatesAutoresizingMaskIntoConstraints = false;
			titleLabel = new ThemedTextField2() {
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				Font = AppFonts.SystemFontMedium,
				StringValue = "Add",
			};
			disposables.Add(titleLabel);
			scopeButton = new ThemedButton3() {
				TranslatesAutoresizingMaskIntoConstraints = false,
				Font = AppFonts.SystemFontMedium,
				Title = "Scope",
			};
			disposables.Add(scopeButton);
			spectrumButton = new ThemedButton3() {
				Hidden = viewModel.SpectrumEnabled ? false : true,
				TranslatesAutoresizingMaskIntoConstraints = false,
				Font = AppFonts.SystemFontMedium,
				Title = "Scope",
			};
			disposables.Add(spectrumButton);
			// The subviews must be added before CreateConstraints runs, because constraints
			// between views need a shared superview.
			AddSubview(titleLabel);
			AddSubview(scopeButton);
			AddSubview(spectrumButton);
			CreateConstraints();
		}
		void CreateConstraints() {
			// Both buttons sit LeadingInset below the label and are pinned to the panel's bottom
			// with a fixed height, so together with the label's fixed height they set the panel's
			// height. The scope button's right edge is tied to the panel's horizontal centre plus
			// an offset, and the spectrum button takes the space from there to the right edge, one
			// LeadingInset apart.
			var constraints = new[]{NSLayoutConstraint.Create (titleLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0), NSLayoutConstraint.Create (titleLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0), NSLayoutConstraint.Create (titleLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0), NSLayoutConstraint.Create (titleLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ValueSource.a(19)), NSLayoutConstraint.Create (scopeButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, titleLabel, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset), NSLayoutConstraint.Create (scopeButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0), NSLayoutConstraint.Create (scopeButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterX, 1, (nfloat)ValueSource.c(32)), NSLayoutConstraint.Create (scopeButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0), NSLayoutConstraint.Create (scopeButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ValueSource.a(5)), NSLayoutConstraint.Create (spectrumButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, titleLabel, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset), NSLayoutConstraint.Create (spectrumButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, scopeButton, NSLayoutAttribute.Right, 1, SpacingMetrics.LeadingInset), NSLayoutConstraint.Create (spectrumButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0), NSLayoutConstraint.Create (spectrumButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0), NSLayoutConstraint.Create (spectrumButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ValueSource.a(5))};
			AddConstraints(constraints);
		}
		void Bind() {
			// Text set while the layout was built is replaced by these localized strings for as
			// long as the subscriptions live.
			disposables.Add(titleLabel.Localize("Viewports.AddSection"));
			disposables.Add(scopeButton.Localize("Viewports.AddScope"));
			disposables.Add(spectrumButton.Localize("Spectrum.SpectrumLabel"));
			disposables.Add(CommandBindingExtensions.BindCommand(scopeButton, viewModel.AddGraph));
			disposables.Add(CommandBindingExtensions.BindCommand(spectrumButton, viewModel.AddSpectrum));
		}
		protected override void Dispose(bool disposing) {
			if(disposing) {
				// Disposing the collection releases the command and localization bindings along
				// with the child controls.
				disposables.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
