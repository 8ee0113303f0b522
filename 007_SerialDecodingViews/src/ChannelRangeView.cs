/*
 * Shows one channel range as a clickable badge: a bordered button that fills the view, with a
 * centred label of up to two lines inside it. The constructor builds the button and the label,
 * pins them with constraints, applies the first colours, subscribes to the view model and then
 * calls Invalidate on it. A click runs the view model's SelectRange command. Changes to Selected
 * or AutoEnabled restyle the badge. The button and every subscription go into one
 * CompositeDisposable, which is released on dispose.
 */
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.ChannelOptions;
using System;
using System.Reactive.Disposables;
using Velbebex.Helpers.Extensions.Engineering;

namespace SerialDecodingViews
{
    public class ChannelRangeView : NSView
    {
        private readonly ChannelRangeViewModel viewModel;
        private ThemedButton3 rangeButton;
        private EllipsizedLabel rangeLabel;
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public ChannelRangeView(ChannelRangeViewModel Viewmodel)
        {
            viewModel = Viewmodel;


            rangeButton = new ThemedButton3()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                BorderWidth = 1,
                HighlightedBackgroundTheme = ThemeArgs.Badge_Gold,
                HighlightedBorderTheme = ThemeArgs.Badge_MediumBlack,
                Title = ""
            };

            // The button goes into disposables, so disposing the view also disposes it.
            disposables.Add(rangeButton);


            rangeLabel = new EllipsizedLabel(AppFonts.SystemFontLarge, (float)AppFonts.SystemFontExtraSmall.PointSize)
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Center,
                UsesSingleLineMode = false,
                TranslatesAutoresizingMaskIntoConstraints = false,
                MaximumNumberOfLines = 2,
            };

            rangeButton.AddSubview(rangeLabel);

            // The label spans the full button width and is centred vertically. It has no top or
            // bottom constraint, so its height comes from its content.
            rangeButton.AddConstraints(
                new[]
                {
                    NSLayoutConstraint.Create(rangeLabel, NSLayoutAttribute.Left,     NSLayoutRelation.Equal, rangeButton, NSLayoutAttribute.Left,     1, 0),
                    NSLayoutConstraint.Create(rangeLabel, NSLayoutAttribute.Right,    NSLayoutRelation.Equal, rangeButton, NSLayoutAttribute.Right,    1, 0),
                    NSLayoutConstraint.Create(rangeLabel, NSLayoutAttribute.CenterY,  NSLayoutRelation.Equal, rangeButton, NSLayoutAttribute.CenterY,  1, 0)
                }
            );

            // Sets the starting colours before any subscription exists. The argument is ignored,
            // because the handler reads the current view model state.
            Selected_Changed(false);

            AddSubview(rangeButton);

            // Layout
            AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(rangeButton, NSLayoutAttribute.Top,       NSLayoutRelation.Equal, this, NSLayoutAttribute.Top,       1, 0),
                    NSLayoutConstraint.Create(rangeButton, NSLayoutAttribute.Left,      NSLayoutRelation.Equal, this, NSLayoutAttribute.Left,      1, 0),
                    NSLayoutConstraint.Create(rangeButton, NSLayoutAttribute.Right,     NSLayoutRelation.Equal, this, NSLayoutAttribute.Right,     1, 0),
                    NSLayoutConstraint.Create(rangeButton, NSLayoutAttribute.Bottom,    NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom,    1, 0)
                }
            );

            SubscribeVmModel();
            SubscribeVmControl();

            // Called last, once both the label binding and the Selected and AutoEnabled handlers
            // are attached.
            viewModel.Invalidate();
        }

        public override void SetFrameSize(CGSize newSize)
        {
            // Constrain text
            if (rangeLabel.IntrinsicContentSize.Width > newSize.Width - 4)
            {
                // The cap applies only when the label's natural width exceeds the frame width
                // minus a 4-point margin. For example, a frame 80 wide with a label wanting 100
                // gives MaxWidth 76 and MaxHeight 30.
                rangeLabel.MaxWidth = newSize.Width - 4;
                rangeLabel.MaxHeight = 30;
            }

            base.SetFrameSize(newSize);
        }

        private void SubscribeVmModel()
        {
            // The text is the range's resource string, falling back to ToString. If Range is null,
            // both options give null. The value is evaluated once, here, when the binding is made.
            disposables.Add(rangeLabel.Localize
            (
                () => rangeLabel.StringValue,
                viewModel.Range?.ToResourceString(1, true) ?? viewModel.Range?.ToString()
            ));
        }

        private void SubscribeVmControl()
        {
            rangeButton.Clicked += RangeButton_Clicked;

            // Both properties route to one handler, which rereads both values, so either change
            // yields a consistent style.
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.Selected, Selected_Changed));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.AutoEnabled, Selected_Changed));
        }

        private void RangeButton_Clicked(object sender, EventArgs e)
        {
            viewModel.SelectRange.Execute(null);
        }

        /// <summary>
        /// Selected without auto gives a gold background, dark text and a gold border. Selected
        /// with auto gives accent 1 background, white text and an accent 2 border. Not selected
        /// gives accent 1 background and border with white text.
        /// </summary>
        private void Selected_Changed(bool value)
        {
            var selected = viewModel.Selected;
            var autoEnabled = viewModel.AutoEnabled;

            // Set box style depending on selection
            rangeButton.BackgroundTheme = (selected && !autoEnabled) ? ThemeArgs.Badge_Gold : ThemeArgs.General_AccentAlternative_1;

            // Change text colour depending on whether selected
            rangeLabel.TextColor = (selected && !autoEnabled) ? ThemeColorExtensions.ToNSColor(ThemeArgs.Badge_MediumBlack) : ThemeColorExtensions.ToNSColor(ThemeArgs.Badge_White);

            rangeButton.BorderTheme = selected
                ? (autoEnabled ? ThemeArgs.General_AccentAlternative_2 : ThemeArgs.Badge_Gold)
                : ThemeArgs.General_AccentAlternative_1;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches the click handler before disposing, so the button keeps no reference
                // back to this view.
                rangeButton.Clicked -= RangeButton_Clicked;
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
