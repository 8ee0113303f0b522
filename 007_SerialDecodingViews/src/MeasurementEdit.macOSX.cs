/*
 * Builds a themed, bordered panel for editing a measurement: a centered, localized heading on top
 * and an empty container below it that subclasses fill with their own controls. The constructor
 * stores the view model, runs Setup to apply appearance, add both subviews and constrain them, and
 * only then calls Invalidate on the view model. The heading label and its localization
 * subscription are kept in a CompositeDisposable that is released on disposal.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;

namespace SerialDecodingViews
{
    public class MeasurementEditView : ThemedView
    {
        /// <summary>
        /// Subclasses add their content here; it sits 9 points inside the left, right and bottom
        /// edges and 15 points below the header, so with the fixed width of 210 it is 192 points
        /// wide.
        /// </summary>
        protected readonly NSView containerView;
        private readonly CompositeDisposable _disposables;
        private readonly MeasurementEditViewModelBase _mevm;

        public MeasurementEditView(MeasurementEditViewModelBase mevm)
        {
            containerView = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };
            _disposables = new CompositeDisposable();
            _mevm = mevm;

            Setup();
            // Runs after the layout is complete, so the heading and container already exist when
            // the view model is invalidated; a subclass constructor body runs only after this
            // returns.
            _mevm.Invalidate();
        }

        private void Setup()
        {
            ConfigureAppearance();
            NSView header = SetupHeader();

            AddSubview(header);
            AddSubview(containerView);

            // Only the width is fixed; height follows the vertical chain, 9 + header height + 15 +
            // container height + 9.
            AddConstraints(
                NSLayoutConstraint.Create(this, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, 210),

                NSLayoutConstraint.Create(header, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0),
                NSLayoutConstraint.Create(header, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 9),
                NSLayoutConstraint.Create(header, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0),

                NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 9),
                NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, header, NSLayoutAttribute.Bottom, 1f, 15),
                NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, -9),
                NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, -9));
        }

        private void ConfigureAppearance()
        {
            // The border takes the panel background theme and the background the panel border
            // theme.
            BorderWidth = 1;
            BorderTheme = ThemeArgs.PanelBackground;
            BackgroundTheme = ThemeArgs.PanelBorder;
            TranslatesAutoresizingMaskIntoConstraints = false;
        }

        private NSView SetupHeader()
        {
            ThemedTextField2 headingLabel = CreateHeadingLabel();
            headingLabel.Font = AppFonts.SystemFontLarge;
            headingLabel.Alignment = NSTextAlignment.Center;

            _disposables.Add(headingLabel);
            // The key is built from the view model's Heading, so a Heading of X reads
            // "Measurements.X"; the subscription is kept so it ends with the view.
            _disposables.Add(headingLabel.Localize(() => headingLabel.StringValue, "Measurements." + _mevm.Heading));

            return headingLabel;
        }

        private ThemedTextField2 CreateHeadingLabel()
        {
            return new ThemedTextField2 { Enabled = true, Editable = false, Bezeled = false, Bordered = false, DrawsBackground = false, Alignment = NSTextAlignment.Left, UsesSingleLineMode = true, TextTheme = ThemeArgs.HeadingText, TranslatesAutoresizingMaskIntoConstraints = false, Font = AppFonts.SystemFontMedium };
        }

        protected override void Dispose(bool disposing)
        {
            // Only explicit disposal releases the label and subscription; base disposal runs
            // either way.
            if (disposing)
            {
                _disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
