/*
 * Builds a labelled stepper for a channel's res enhance setting: a top row with a caption and an
 * info popover button, and under it a ScrollButtons control around a centered value label. The
 * constructor runs AttachControls to create and constrain the views, then BindControls to link the
 * buttons to the view model's Decrease and Increase commands and to route SelectedValue and
 * IsAvailable into the value label and enabled state. Every binding goes into one
 * CompositeDisposable that Dispose releases.
 */
using AppKit;
using Foundation;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.ChannelOptions;
using System;
using System.Reactive.Disposables;

namespace SerialDecodingViews
{
    public class ChannelResEnhanceOptionView : NSView
    {
        private ThemedTextField2 resEnhanceLabel;
        private ThemedTextField2 resEnhanceValueLabel;
        private ScrollButtons resEnhanceScrollButtons;
        private InfoPopoverButton sampleModeInfoButton;
        ChannelResEnhanceOptionViewModel _viewModel;

        /// <summary>
        /// Collects the localization, command and property subscriptions made in BindControls; all
        /// of them end together when Dispose runs with disposing set.
        /// </summary>
        private CompositeDisposable _disposables = new CompositeDisposable();

        public ChannelResEnhanceOptionView(ChannelResEnhanceOptionViewModel viewModel)
        {
            _viewModel = viewModel;
            AttachControls();
            BindControls();
        }

        private void AttachControls()
        {
            // Caption of the top row; the placeholder gives it text, and BindControls also
            // attaches a localization binding to it.
            resEnhanceLabel = new ThemedTextField2()
            {
                PlaceholderString = "Res Enhance",
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFontMedium,
            };

            sampleModeInfoButton = new InfoPopoverButton("SampleMode", "IconsImages.General_InfoButton_alpha_40x40")
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
            };

            // The tooltip text is read from the view model only here, so a later change to
            // ResEnhanceToolTipId does not reach the button.
            sampleModeInfoButton.SetText(_viewModel.ResEnhanceToolTipId);

            var resEnhanceView = new NSView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
            };

            resEnhanceView.AddSubview(resEnhanceLabel);
            resEnhanceView.AddSubview(sampleModeInfoButton);
            // The label sits at the row's left and bottom with a fixed height, and the info button
            // starts 10 points to its right and spans the row's full height, so the button's
            // height sets the row's height; nothing pins the button's right edge.
            resEnhanceView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(
                    resEnhanceLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    resEnhanceView, NSLayoutAttribute.Left, 1, 0),

                NSLayoutConstraint.Create(
                    resEnhanceLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    resEnhanceView, NSLayoutAttribute.Bottom, 1, 0),

                NSLayoutConstraint.Create(
                    resEnhanceLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal,
                    1, ConstantTable.a(19)),

                NSLayoutConstraint.Create(
                    sampleModeInfoButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    resEnhanceLabel, NSLayoutAttribute.Right, 1, 10),

                NSLayoutConstraint.Create(
                    sampleModeInfoButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    resEnhanceView, NSLayoutAttribute.Top, 1, 0),

                NSLayoutConstraint.Create(
                    sampleModeInfoButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    resEnhanceView, NSLayoutAttribute.Bottom, 1, 0)
            });

            resEnhanceValueLabel = new ThemedTextField2()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                Font = AppFonts.SystemFontMedium,
            };

            var resEnhanceValueView = new NSView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
            };

            resEnhanceValueView.AddSubview(resEnhanceValueLabel);
            // The value label is centered both ways inside its container, which is then handed to
            // the ScrollButtons constructor.
            resEnhanceValueView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(
                    resEnhanceValueLabel, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal,
                    resEnhanceValueView, NSLayoutAttribute.CenterX, 1, 0),

                NSLayoutConstraint.Create(
                    resEnhanceValueLabel, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal,
                    resEnhanceValueView, NSLayoutAttribute.CenterY, 1, 0)
            });

            resEnhanceScrollButtons = new ScrollButtons(resEnhanceValueView, true)
            {
                ButtonWidth = ConstantTable.a(20),
                TranslatesAutoresizingMaskIntoConstraints = false,
            };

            // Both the left and right buttons get the same square bezel style.
            resEnhanceScrollButtons.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            resEnhanceScrollButtons.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;

            AddSubview(resEnhanceView);
            AddSubview(resEnhanceScrollButtons);

            // The vertical chain runs from the top, through the header row, a 5 point gap and the
            // 22 point buttons, to the bottom, so this view's height equals the header height plus
            // 27; the buttons' width is a fixed fraction of the header width and is only left
            // aligned.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(
                    resEnhanceView, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Top, 1, 0),

                NSLayoutConstraint.Create(
                    resEnhanceView, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Left, 1, 0),

                NSLayoutConstraint.Create(
                    resEnhanceView, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Right, 1, 0),

                NSLayoutConstraint.Create(
                    resEnhanceScrollButtons, NSLayoutAttribute.Width, NSLayoutRelation.Equal,
                    resEnhanceView, NSLayoutAttribute.Width, (nfloat)ConstantTable.c(27), 0),

                NSLayoutConstraint.Create(
                    resEnhanceScrollButtons, NSLayoutAttribute.Height, NSLayoutRelation.Equal,
                    1, 22),

                NSLayoutConstraint.Create(
                    resEnhanceScrollButtons, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                    resEnhanceView, NSLayoutAttribute.Bottom, 1, 5),

                NSLayoutConstraint.Create(
                    resEnhanceScrollButtons, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Bottom, 1, 0),

                NSLayoutConstraint.Create(
                    resEnhanceScrollButtons, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                    this, NSLayoutAttribute.Left, 1, 0)
            });
        }

        private void BindControls()
        {
            _disposables.Add(resEnhanceLabel.Localize("Toolbars.ChannelResEnhanceOptionLabel"));
            // The left button decreases the value and the right button increases it; each
            // binding's disposable is kept so the commands are unhooked in Dispose.
            _disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(resEnhanceScrollButtons.LeftButton, _viewModel.Decrease));
            _disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(resEnhanceScrollButtons.RightButton, _viewModel.Increase));
            // Routes SelectedValue into the value label through ResEnhanceChanged, and IsAvailable
            // into SetEnabled.
            _disposables.Add(resEnhanceScrollButtons.AttachMethodUp(_viewModel, () => _viewModel.SelectedValue, ResEnhanceChanged));
            _disposables.Add(resEnhanceScrollButtons.AttachMethodUp(_viewModel, () => _viewModel.IsAvailable, SetEnabled));
            // Called only after every subscription exists.
            _viewModel.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Shows the view model's selected value as text in the centered label.
        /// </summary>
        private void ResEnhanceChanged(string value)
        {
            resEnhanceValueLabel.StringValue = value;
        }

        /// <summary>
        /// Enables or disables the buttons and the value label together; the caption and info
        /// button are left unchanged.
        /// </summary>
        private void SetEnabled(bool isEnabled)
        {
            resEnhanceScrollButtons.IsEnabled = isEnabled;
            resEnhanceValueLabel.Enabled = isEnabled;
        }
    }
}
