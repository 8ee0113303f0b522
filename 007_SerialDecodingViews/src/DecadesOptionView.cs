/*
 * Builds a small option panel for choosing the spectrum's number of decades. The panel has a
 * localized caption above a centered value label, and the value label sits inside ScrollButtons.
 * The constructor runs CreateViews first and then InitBinding. InitBinding dereferences
 * _scrollButtons and _label with the null-forgiving operator, so swapping the two calls would
 * throw. The view model's IsEnabled flag drives whether the buttons are enabled, and its
 * DecadesNumber drives the label text. The right and left buttons run the view model's increase
 * and decrease commands. Every subscription and child view goes into _bindings so that disposing
 * the view releases them together.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Spectrum.Options;

namespace SerialDecodingViews
{
    internal sealed class DecadesOptionView : NSView
    {
        private readonly SpectrumNumberOfDecadesOptionViewModel _viewModel;
        /// <summary>
        /// Collects localization subscriptions, child views, view-model attachments and command
        /// bindings, so a single Dispose call in Dispose(bool) releases all of them.
        /// </summary>
        private readonly CompositeDisposable _bindings = new CompositeDisposable();

        /// <summary>
        /// Both fields stay null until CreateViews assigns them, and everything after the
        /// constructor reads them with the ! operator.
        /// </summary>
        private ScrollButtons? _scrollButtons;
        private ThemedTextField2? _label;

        public DecadesOptionView(SpectrumNumberOfDecadesOptionViewModel viewModel)
        {
            this._viewModel = viewModel;

            this.CreateViews();
            this.InitBinding();
        }

        private void CreateViews()
        {
            var spectrumNumberOfDecadeViewLabel = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFontMedium
            };

            // The caption's localization subscription and the caption itself are both kept in
            // _bindings, even though no field refers to the caption.
            this._bindings.Add(spectrumNumberOfDecadeViewLabel.Localize("Spectrum.NumberOfDecades"));
            this._bindings.Add(spectrumNumberOfDecadeViewLabel);
            this.AddSubview(spectrumNumberOfDecadeViewLabel);

            this._label = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                Font = AppFonts.SystemFontMedium
            };
            this._bindings.Add(this._label);

            // ScrollButtons receives the value label only through this container, which is
            // disposed along with the other views.
            var container = new ConstrainedContainerView(this._label)
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            this._bindings.Add(container);

            this._scrollButtons = new ScrollButtons(container, true)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                ButtonWidth = 20
            };

            this._scrollButtons.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            this._scrollButtons.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;

            this._bindings.Add(this._scrollButtons);
            this.AddSubview(this._scrollButtons);

            // The caption is 19 points tall and pinned to the top. The buttons sit 5 points below
            // it, are 22 points tall and are pinned to the bottom. With both stretched full width,
            // the view's height resolves to 19 + 5 + 22 = 46 points.
            this.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(spectrumNumberOfDecadeViewLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0F, 0.0F),
                NSLayoutConstraint.Create(spectrumNumberOfDecadeViewLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0F, 0.0F),
                NSLayoutConstraint.Create(spectrumNumberOfDecadeViewLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0F, 0.0F),
                NSLayoutConstraint.Create(spectrumNumberOfDecadeViewLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0F, 19),
                NSLayoutConstraint.Create(this._scrollButtons, NSLayoutAttribute.Top, NSLayoutRelation.Equal, spectrumNumberOfDecadeViewLabel, NSLayoutAttribute.Bottom, 1.0F, 5),
                NSLayoutConstraint.Create(this._scrollButtons, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0F, 0.0F),
                NSLayoutConstraint.Create(this._scrollButtons, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0F, 0.0F),
                NSLayoutConstraint.Create(this._scrollButtons, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0F, 0.0F),
                NSLayoutConstraint.Create(this._scrollButtons, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0F, 22)
            });
        }

        private void InitBinding()
        {
            // Each returned attachment is stored so it ends when the view is disposed. Updates go
            // through SetIsEnabled and ShowDecadeCount.
            this._bindings.Add(this._viewModel.AttachMethodUp(() => this._viewModel.IsEnabled, this.SetIsEnabled));
            this._bindings.Add(this._viewModel.AttachMethodUp(() => this._viewModel.DecadesNumber, this.ShowDecadeCount));
            // The current state is copied once here, so the controls are right from the start
            // whatever the timing of the attached handlers.
            this._scrollButtons!.IsEnabled = this._viewModel.IsEnabled;
            this._label!.StringValue = this._viewModel.DecadesNumber.ToString();
            // The right button increases and the left button decreases. Both command bindings are
            // kept in _bindings.
            this._bindings.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(this._scrollButtons.RightButton, this._viewModel.IncreaseCommand));
            this._bindings.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(this._scrollButtons.LeftButton, this._viewModel.DecreaseCommand));
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            // Managed bindings are released only on an explicit Dispose (disposing true), not on
            // the finalizer path.
            if (disposing)
            {
                this._bindings.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <remarks>This method is attached by <see cref="InitBinding"/>.</remarks>
        private void SetIsEnabled(bool enable) => this._scrollButtons!.IsEnabled = enable;
        /// <summary>
        /// Formats the count the same way as the initial fill in InitBinding, so 3 becomes "3".
        /// </summary>
        private void ShowDecadeCount(int i) => this._label!.StringValue = i.ToString();
    }
}
