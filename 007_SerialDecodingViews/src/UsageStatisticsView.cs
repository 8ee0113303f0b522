/*
 * Builds a macOS settings panel with a localized heading and an info popover button, above a
 * two-choice control bound to a usage-statistics view model. The constructor stores the view model
 * and builds and lays out the subviews. Every created view and the label's localization handle go
 * into one CompositeDisposable, released together by Dispose. Placement relies only on Auto Layout
 * constraints.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Settings;

namespace SerialDecodingViews
{
    public class UsageStatisticsView : NSView
    {
        /// <summary>
        /// Owns the label, its localization handle, the info button, the header and the options
        /// view, so that one Dispose call ends all of them.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        private SettingsUsageStatisticsViewModel viewModel;

        public UsageStatisticsView(SettingsUsageStatisticsViewModel viewModel)
        {
            this.viewModel = viewModel;
            CreateSubviews();
            // Invalidate is called only after CreateSubviews, so the option bindings already exist
            // when the view model refreshes.
            this.viewModel.Invalidate();
        }

        private void CreateSubviews()
        {
            // Autoresizing translation is switched off here and on every added view, because the
            // explicit constraints below place them and derived constraints would conflict.
            var label = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false, Enabled = true,
                Editable = false, Bezeled = false, Bordered = false, DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFontMedium
            };
            disposables.Add(label);
            // Localize returns a disposable handle; it is kept so the label's localized text link
            // ends when this view is disposed.
            disposables.Add(label.Localize("Toolbars.Settings.Preferences.UsageStatisticsLabel"));

            var infoButton = new InfoPopoverButton("ContextHelp.UsageStatistics", "IconsImages.General_InfoButton_alpha_40x40")
                {TranslatesAutoresizingMaskIntoConstraints = false};
            disposables.Add(infoButton);

            var header = new NSView
                {TranslatesAutoresizingMaskIntoConstraints = false};
            header.AddSubview(label);
            header.AddSubview(infoButton);
            // The button's top and bottom match the header's, so the button sets the header's
            // height. The label sits on the bottom edge, and the button is 8 points to its right.
            // The LessThanOrEqual right edge keeps the pair left-aligned in a wider header.
            header.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, header, NSLayoutAttribute.Left, 1f, 0f),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal, header, NSLayoutAttribute.Bottom, 1f, 0f),
                NSLayoutConstraint.Create(infoButton, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, label, NSLayoutAttribute.Right, 1f, 8f),
                NSLayoutConstraint.Create(infoButton, NSLayoutAttribute.Right,
                    NSLayoutRelation.LessThanOrEqual, header, NSLayoutAttribute.Right, 1f, 0f),
                NSLayoutConstraint.Create(infoButton, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, header, NSLayoutAttribute.Top, 1f, 0f),
                NSLayoutConstraint.Create(infoButton, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal, header, NSLayoutAttribute.Bottom, 1f, 0f)
            });
            disposables.Add(header);
            AddSubview(header);

            var options = new BoundView<SettingsUsageStatisticsViewModel>(viewModel, BindingMode.Default, 2);
            // Each Bind call returns a control whose text is centered. The two calls differ only
            // in view-model members, localization key and two of the boolean flags.
            options.Bind(viewModel.Off, vm => vm.Disabled,
                "CommonTerms.DontShare", null, null, null, true, true, false, -1, -1)
                .Alignment = NSTextAlignment.Center;
            options.Bind(viewModel.On, vm => vm.Enabled,
                "CommonTerms.Share", null, null, null, true, false, true, -1, -1)
                .Alignment = NSTextAlignment.Center;
            disposables.Add(options);
            AddSubview(options);

            // The options view starts 5 points below the header and reaches this view's bottom.
            // The total height is header height plus 5 plus options height.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(header, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f),
                NSLayoutConstraint.Create(header, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0f),
                NSLayoutConstraint.Create(header, NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f),
                NSLayoutConstraint.Create(options, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, header, NSLayoutAttribute.Bottom, 1f, 5f),
                NSLayoutConstraint.Create(options, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0f),
                NSLayoutConstraint.Create(options, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f),
                NSLayoutConstraint.Create(options, NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f)
            });
        }

        /// <summary>
        /// The owned disposables are released only on the managed path, while base.Dispose runs in
        /// both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
