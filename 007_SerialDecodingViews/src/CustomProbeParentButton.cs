using AppKit;
using CoreGraphics;
using System.Reactive.Disposables;
using Velbebex.ViewModels.ChannelOptions.Probes;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.Helpers.Probes;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
    /// <summary>
    /// Creates an Object that is specific to the Custom probe parent Button.
    /// It includes a Probe Image above the Probe Name. The probe image comes from the
    /// hardware group of the view model, and the button changes its theme when it is selected.
    /// </summary>
    public class CustomProbeParentButton : ThemedButton3
    {
        private readonly CustomProbeParentButtonViewModel _viewModel;
        private readonly CompositeDisposable  _disposables = new CompositeDisposable();

        /// <summary>
        /// Constructor for the CustomProbeParentButton.
        /// </summary>
        /// <param name="viewModel">The ViewModels is where data binding takes place, so this controls
        /// what name to be shown in the GUI</param>
        public CustomProbeParentButton(CustomProbeParentButtonViewModel viewModel)
        {
            _viewModel = viewModel;

            // Styling runs before binding so the first selection update works on a fully set-up
            // button.
            Initialise();
            Bind();
        }

        /// <summary>
        /// This function sets up the look of the button and its fixed size.
        /// </summary>
        private void Initialise()
        {
            // Turned off so that only the fixed width and height constraints below set the size.
            TranslatesAutoresizingMaskIntoConstraints = false;

            /// <summary>
            /// Truncates the name in the button to show "..." at the end
            /// </summary>
            LineBreakMode = NSLineBreakMode.TruncatingTail;

            ConstrainsWidth = true;
            TextPadding = (float)AppFonts.SystemFontExtraSmall.PointSize;
            ImagePosition = NSCellImagePosition.ImageAbove;
            ImageSize = new CGSize(ValueSource.c(23), ValueSource.c(24));
            BorderWidth = 0;
            Font = AppFonts.SystemFontExtraSmall;

            // Width and height are given the same value, so the button is always square.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Width,  NSLayoutRelation.Equal, 1, ValueSource.a(67)),
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ValueSource.a(67)),
            });
        }

        /// <summary>
        /// This function gets the image for the hardware group of the channel and binds the
        /// command, the selection state and the name to the view model.
        /// </summary>
        private void Bind()
        {
            // IconName is filled from the hardware group here, before the name is localized below.
            IconName = HardwareGroupLocalizations.ToImageResourceString(_viewModel.HardwareGroup);

            _disposables.Add(CommandBindingExtensions.BindCommand(this, _viewModel.SelectProbe));

            // Keeps the border and themes in step with the view model's Selected value for as long
            // as the subscription lives.
            _disposables.Add(_viewModel.AttachMethodUp(() => _viewModel.Selected, OnSelectedChanged));

            // The "{}" prefix is joined to the probe name before it is passed to Localize.
            _disposables.Add(this.Localize("{}" + _viewModel.CustomProbeName));

            // Applies the current selection once at startup so the look is right before any change
            // comes in.
            OnSelectedChanged(_viewModel.Selected);
        }

        /// <summary>
        /// This function is triggered when the selection of the button changes, and it sets the border
        /// and the themes of the button.
        /// </summary>
        private void OnSelectedChanged(bool selected)
        {
            // Only a selected button gets a border; an unselected one blends into the surface.
            IconHighlighted = selected;
            BackgroundTheme = selected ? ThemeArgs.Primary : ThemeArgs.Surface;
            TextTheme = selected ? ThemeArgs.OnPrimary : ThemeArgs.OnSurface;
            BorderTheme = selected ? ThemeArgs.Primary : ThemeArgs.Surface;
        }

        /// <summary>
        /// This function take the object off the GUI
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Ends the command, selection and localization subscriptions, so the view model no
                // longer calls into this button.
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
