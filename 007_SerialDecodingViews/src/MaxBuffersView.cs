/*
 * A themed macOS panel for editing a maximum buffer count: a localized caption, an info popover
 * button, and a range-limited number input placed between left and right step buttons. The
 * constructor builds the controls, lays them out with Auto Layout, binds their text and commands
 * to the view model, and only then calls Invalidate on it. Every control and binding is added to
 * one CompositeDisposable, which is released when the view is disposed with disposing set to true.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.WaveformNavigator;

namespace SerialDecodingViews
{
	public class MaxBuffersView : ThemedView
	{
		private readonly MaxBuffersViewModel _viewModel;
		/// <summary>
		/// Holds the child controls and the binding subscriptions, so a single Dispose tears them
		/// all down together.
		/// </summary>
		private readonly CompositeDisposable _disposables = new CompositeDisposable();

		private InfoPopoverButton _helpButton;
		private ThemedTextField2 _textField;
		private ScrollButtons _spinner;
		private RangeInputView<MaxBuffersViewModel> _observableTextField;

		public MaxBuffersView(MaxBuffersViewModel viewModel)
		{
			_viewModel = viewModel;

			// This order matters: ConfigureViews assigns the fields that LayoutSubviews and
			// BindViewModel read, so running either of those first would hit null fields.
			ConfigureViews();
			LayoutSubviews();
			BindViewModel();

			_viewModel.Invalidate();
		}

		private void ConfigureViews()
		{
			// The caption is read-only; its text comes from the localization binding set up in
			// BindViewModel.
			_textField = new ThemedTextField2()
			{
				Bordered = false,
				Enabled = true,
				DrawsBackground = false,
				Bezeled = false,
				Editable = false,
				TranslatesAutoresizingMaskIntoConstraints = false,
				Font = AppFonts.SystemFont
			};

			_disposables.Add(_textField);

			_helpButton = new InfoPopoverButton("ContextHelp.MaxBuffers", "IconsImages.General_InfoButton_alpha_40x40")
			{
				TranslatesAutoresizingMaskIntoConstraints = false
			};

			_disposables.Add(_helpButton);

			// The input reads its current value from MaxBuffers and its bounds from Range, both
			// through the expressions passed here.
			_observableTextField = new RangeInputView<MaxBuffersViewModel>(_viewModel,
				viewModel => viewModel.MaxBuffers,
				viewModel => viewModel.Range,
				0,
				null)
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				IsBordered = false,
				TextAlignment = NSTextAlignment.Center,
				IsPopupEnabled = true,
				IsEnabled = true,
				IsBezeled = false,
				HasBackground = false,
				TextFont = AppFonts.SystemFont,
				Hidden = false
			};

			_disposables.Add(_observableTextField);

			// The spinner receives the input inside this container, so LayoutSubviews adds only
			// the spinner and never adds the input directly.
			var container = new ConstrainedContainerView(_observableTextField);

			_spinner = new ScrollButtons(container, true)
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				ButtonWidth = 0
			};

			_spinner.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
			_spinner.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;

			_disposables.Add(_spinner);
		}

		private void LayoutSubviews()
		{
            AddSubview(_textField);
            AddSubview(_helpButton);
            AddSubview(_spinner);

            // Vertically, the caption is 20 points tall and the spinner sits 5 points below it
            // with a height of at least 5, reaching the view's bottom. This makes the view at
            // least 20 + 5 + 5 = 30 points tall. The help button lines up with the view's top and
            // the caption's bottom, 10 points to the caption's right.
            AddConstraints(new[] {

				NSLayoutConstraint.Create(
					_textField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),

				NSLayoutConstraint.Create(
					_textField, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, this, NSLayoutAttribute.Top, 1, 0),

				NSLayoutConstraint.Create(
					_textField, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Right, 1, 0),

                NSLayoutConstraint.Create(
                    _textField, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 20),

                NSLayoutConstraint.Create(
                    _helpButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _textField, NSLayoutAttribute.Right, 1, 10),

                NSLayoutConstraint.Create(
                    _helpButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),

                NSLayoutConstraint.Create(
                    _helpButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _textField, NSLayoutAttribute.Bottom, 1, 0),

                NSLayoutConstraint.Create(
                    _helpButton, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Right, 1, 0),

                NSLayoutConstraint.Create(
                    _spinner, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),

                NSLayoutConstraint.Create(
                    _spinner, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _textField, NSLayoutAttribute.Bottom, 1, 5),

                NSLayoutConstraint.Create(
                    _spinner, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Right, 1, 0),

                NSLayoutConstraint.Create(
                    _spinner, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),

                NSLayoutConstraint.Create(
                    _spinner, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 80),

                NSLayoutConstraint.Create(
                    _spinner, NSLayoutAttribute.Height, NSLayoutRelation.GreaterThanOrEqual, 1, 5)

            });
		}

		private void BindViewModel()
		{
			_disposables.Add(
				_textField.Localize(@"CommonTerms.MaxBuffers"));

			// The input's text follows MaxBuffers, as listed in the expression array, and each
			// value is shown through FormatEngineeringNumber.
			_disposables.Add(
				_observableTextField.Localize(
					() => _observableTextField.Text,
					_viewModel,
					new Expression<Func<object>>[] { () => _viewModel.MaxBuffers },
					ValueConverters.FormatEngineeringNumber));

			// The right button steps to the next value and the left button to the previous one,
			// through the view model's commands.
			_disposables.Add(
				CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_spinner.RightButton, _viewModel.NextMaxBuffers));

			_disposables.Add(
				CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_spinner.LeftButton, _viewModel.PreviousMaxBuffers));
		}

		protected override void Dispose(bool disposing)
		{
			// Owned disposables are released only on an explicit dispose; the base class is called
			// in both cases.
			if (disposing == true)
			{
				_disposables.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
