/*
 * Builds a small options panel: a read-only label with an info popover button on top, and Zero and
 * Reset buttons side by side below, wired to the view model's commands. The constructor runs Bind
 * to create the subviews and constraints, then Localize to attach localized text and command
 * bindings, then asks the view model to Invalidate. Each subview, localization handle and command
 * binding goes into one CompositeDisposable, which is released only when the view is disposed with
 * disposing set to true.
 */
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.ChannelOptions;
using System.Reactive.Disposables;
using AppKit;

namespace SerialDecodingViews
{
    /// <summary>
    ///     Channel Zero Offset Option View
    /// </summary>
    public class ZeroOffsetView : NSView
    {
        private readonly ChannelZeroOffsetViewModel _viewModel;
        /// <summary>
        /// Collects the subviews, localization handles and command bindings so that a single
        /// Dispose call releases all of them together.
        /// </summary>
        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();

        private ThemedTextField2 _zeroOffsetView;

        private ThemedButton3 _zeroButton;
        private ThemedButton3 _resetButton;
        private InfoPopoverButton _toolTip;
        public ZeroOffsetView(ChannelZeroOffsetViewModel viewModel)
        {
            _viewModel = viewModel;
            // Bind must come first, because Localize uses _zeroOffsetView, _zeroButton and
            // _resetButton, which stay null until Bind creates them.
            Bind();
            Localize();
            // Runs only after the subviews and command bindings are in place.
            _viewModel.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases everything that Bind and Localize added, including the Zero and Reset
                // command bindings.
                _compositeDisposable.Dispose();            
            }
            base.Dispose(disposing);
        }

        private void Bind()
        {
            NSView container;

            // Not editable, with no bezel, border or background, so the field draws as a plain
            // label; the placeholder shows while it has no text.
            _zeroOffsetView = new ThemedTextField2
            {
                PlaceholderString = "Zero Offset",

                TranslatesAutoresizingMaskIntoConstraints = false,

                Enabled = true,

                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,

                Font = AppFonts.SystemFontMedium,
            };

            _compositeDisposable.Add(_zeroOffsetView);

            // The popover content is chosen by the view model's tool tip id rather than by this
            // view.
            _toolTip = new InfoPopoverButton(_viewModel.ZeroOffsetToolTipId, "IconsImages.General_InfoButton_alpha_40x40") { TranslatesAutoresizingMaskIntoConstraints = false };
            _compositeDisposable.Add(_toolTip);

            container = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };

            container.AddSubview(_zeroOffsetView);

            container.AddSubview(_toolTip);

            AddSubview(container);

            // The label is pinned to the container's left and bottom edges at a height of 15
            // points, while the info button sits 10 points to its right and spans the container
            // from top to bottom, so the container's height follows the button.
            var containerConstraints = new[]
            {
                NSLayoutConstraint.Create(_zeroOffsetView, NSLayoutAttribute.Left,     NSLayoutRelation.Equal, container, NSLayoutAttribute.Left,   1, 0),
                NSLayoutConstraint.Create(_zeroOffsetView, NSLayoutAttribute.Bottom,   NSLayoutRelation.Equal, container, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_zeroOffsetView, NSLayoutAttribute.Height,   NSLayoutRelation.Equal, 1, 15),

                NSLayoutConstraint.Create(_toolTip,    NSLayoutAttribute.Left,         NSLayoutRelation.Equal, _zeroOffsetView, NSLayoutAttribute.Right, 1, 10),
                NSLayoutConstraint.Create(_toolTip,    NSLayoutAttribute.Top,          NSLayoutRelation.Equal, container, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_toolTip,    NSLayoutAttribute.Bottom,       NSLayoutRelation.Equal, container, NSLayoutAttribute.Bottom, 1, 0)
            };

            container.AddConstraints(containerConstraints);

            _zeroButton = new ThemedButton3
            {
                TranslatesAutoresizingMaskIntoConstraints = false,

                Font = AppFonts.SystemFontMedium,
                Title = "Zero"
            };

            AddSubview(_zeroButton);
            _compositeDisposable.Add(_zeroButton);

            _resetButton = new ThemedButton3
            {
                TranslatesAutoresizingMaskIntoConstraints = false,

                Font = AppFonts.SystemFontMedium,
                Title = "Reset"
            };

            AddSubview(_resetButton);
            _compositeDisposable.Add(_resetButton);

            // Both buttons sit 5 points below the container, are 22 points tall and reach this
            // view's bottom edge, so the view is the container's height plus 27 points tall. They
            // split the width at CenterX with offsets of -2 and +2, which leaves a 4-point gap
            // between them.
            var constraints = new[]
            {
                NSLayoutConstraint.Create(container, NSLayoutAttribute.Top,            NSLayoutRelation.Equal, this, NSLayoutAttribute.Top,            1, 0),
                NSLayoutConstraint.Create(container, NSLayoutAttribute.Left,           NSLayoutRelation.Equal, this, NSLayoutAttribute.Left,           1, 0),
                NSLayoutConstraint.Create(container, NSLayoutAttribute.Right,          NSLayoutRelation.Equal, this, NSLayoutAttribute.Right,          1, 0),

                NSLayoutConstraint.Create(_zeroButton, NSLayoutAttribute.Top,          NSLayoutRelation.Equal, container, NSLayoutAttribute.Bottom,  1, 5),
                NSLayoutConstraint.Create(_zeroButton, NSLayoutAttribute.Left,         NSLayoutRelation.Equal, this,      NSLayoutAttribute.Left,    1, 0),
                NSLayoutConstraint.Create(_zeroButton, NSLayoutAttribute.Right,        NSLayoutRelation.Equal, this,      NSLayoutAttribute.CenterX, 1, -2),
                NSLayoutConstraint.Create(_zeroButton, NSLayoutAttribute.Bottom,       NSLayoutRelation.Equal, this,      NSLayoutAttribute.Bottom,  1, 0),
                NSLayoutConstraint.Create(_zeroButton, NSLayoutAttribute.Height,       NSLayoutRelation.Equal, 1, 22),

                NSLayoutConstraint.Create(_resetButton, NSLayoutAttribute.Top,         NSLayoutRelation.Equal, container, NSLayoutAttribute.Bottom,  1, 5),
                NSLayoutConstraint.Create(_resetButton, NSLayoutAttribute.Right,       NSLayoutRelation.Equal, this,      NSLayoutAttribute.Right,   1, 0),
                NSLayoutConstraint.Create(_resetButton, NSLayoutAttribute.Left,        NSLayoutRelation.Equal, this,      NSLayoutAttribute.CenterX, 1, 2),
                NSLayoutConstraint.Create(_resetButton, NSLayoutAttribute.Bottom,      NSLayoutRelation.Equal, this,      NSLayoutAttribute.Bottom,  1, 0),
                NSLayoutConstraint.Create(_resetButton, NSLayoutAttribute.Height,      NSLayoutRelation.Equal, 1, 22)
            };

            AddConstraints(constraints);
        }

        private void Localize()
        {
            _compositeDisposable.Add(_zeroOffsetView.Localize("Toolbars.ZeroChannelOffsetsLabel"));
            _compositeDisposable.Add(_zeroButton.Localize("Channel.Zero"));
            // Clicking the Zero button runs the view model's Zero command; the returned binding is
            // kept so that disposing the view removes it.
            _compositeDisposable.Add(CommandBindingExtensions.BindCommand(_zeroButton, _viewModel.Zero));
            _compositeDisposable.Add(_resetButton.Localize("Channel.Reset"));
            _compositeDisposable.Add(CommandBindingExtensions.BindCommand(_resetButton, _viewModel.Reset));
        }
    }
}
