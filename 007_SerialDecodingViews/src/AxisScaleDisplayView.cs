/*
 * Builds an AppKit panel with two labelled numeric entries, axis scale and axis offset, stacked
 * vertically with Auto Layout. Each entry is wrapped in a container and then in a stepper with
 * left and right buttons. The constructor creates the controls first and then binds them to the
 * view model: localized label text, formatted entry text, step commands and enabled state. Every
 * control, container and binding goes into one CompositeDisposable, which is released when the
 * view is disposed with disposing set to true.
 */
using System;
using System.Linq.Expressions;
using AppKit;
using Velbebex.ViewModels.ChannelOptions.Tabs;
using System.Reactive.Disposables;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.Services.Themes;

namespace SerialDecodingViews
{
    public class AxisScaleDisplayView : NSView
    {
        /// <summary>
        /// Supplies the Scale and Offset values, their ranges, the Next and Previous commands and
        /// IsAvailable, which all the controls read or bind to.
        /// </summary>
        private readonly AxisScaleDisplayTabViewModel _viewModel;

        /// <summary>
        /// These controls are assigned in InitialiseComponent, so they are null until it runs;
        /// InitialiseBindings dereferences them and must come after it.
        /// </summary>
        private ThemedTextField2 scaleLabel;
        private RangeInputView<AxisScaleDisplayTabViewModel> scaleEntry;
        private StepperView scaleStepper;
        private ThemedTextField2 offsetLabel;
        private RangeInputView<AxisScaleDisplayTabViewModel> offsetEntry;
        private StepperView offsetStepper;
        /// <summary>
        /// Owns every control, container and binding subscription created here, so one Dispose call
        /// tears them all down together.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public AxisScaleDisplayView(AxisScaleDisplayTabViewModel viewModel)
        {
            _viewModel = viewModel;
            // Order matters: bindings need the fields this call creates. Invalidate runs only
            // after every binding is in place.
            InitialiseComponent();
            InitialiseBindings();
            _viewModel.Invalidate();
        }

        private void InitialiseComponent()
        {
            // Stops AppKit from turning this view's autoresizing mask into constraints, so the
            // parent can position it with constraints.
            TranslatesAutoresizingMaskIntoConstraints = false;

            // Not editable, with no bezel, border or background, so the field shows as plain text.
            // Its text is left empty here and filled by Localize in InitialiseBindings.
            scaleLabel = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                TranslatesAutoresizingMaskIntoConstraints = false,
                TextTheme = ThemeArgs.Light,
                Font = AppFonts.SystemFont
            };
            AddSubview(scaleLabel);

            // The entry reads Scale and takes its limits from ScaleRange through the two
            // expressions. IsEnabled gets only its starting value from IsAvailable here; the
            // binding in InitialiseBindings keeps it current.
            scaleEntry = new RangeInputView<AxisScaleDisplayTabViewModel>(_viewModel,
                                                                          vm => vm.Scale, vm => vm.ScaleRange, 3, null)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                IsBordered = false,
                TextAlignment = NSTextAlignment.Center,
                IsPopupEnabled = true,
                IsEnabled = _viewModel.IsAvailable,
                IsBezeled = false,
                HasBackground = false,
                TextFont = AppFonts.SystemFont
            };
            // The entry is never added as a subview directly. It joins the view hierarchy only
            // through this container and the stepper built around it.
            var scaleContainer = new ConstrainedContainerView(scaleEntry);

            // The field is typed as StepperView but holds a ScrollButtons. Each arrow button is 16
            // points wide.
            scaleStepper = new ScrollButtons(scaleContainer, true)
            {
                ButtonWidth = 16,
                TranslatesAutoresizingMaskIntoConstraints = false,
                IsEnabled = _viewModel.IsAvailable
            };
            // The buttons exist only once the stepper is constructed, so their bezel style is set
            // afterwards rather than in the initializer.
            scaleStepper.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            scaleStepper.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
            AddSubview(scaleStepper);

            offsetLabel = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                TranslatesAutoresizingMaskIntoConstraints = false,
                TextTheme = ThemeArgs.Light,
                Font = AppFonts.SystemFont
            };
            AddSubview(offsetLabel);

            // Mirrors the scale entry, but bound to Offset with limits from OffsetRange.
            offsetEntry = new RangeInputView<AxisScaleDisplayTabViewModel>(_viewModel,
                                                                           vm => vm.Offset, vm => vm.OffsetRange, 3, null)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                IsBordered = false,
                TextAlignment = NSTextAlignment.Center,
                IsPopupEnabled = true,
                IsEnabled = _viewModel.IsAvailable,
                IsBezeled = false,
                HasBackground = false,
                TextFont = AppFonts.SystemFont
            };
            var offsetContainer = new ConstrainedContainerView(offsetEntry);

            offsetStepper = new ScrollButtons(offsetContainer, true)
            {
                ButtonWidth = 16,
                TranslatesAutoresizingMaskIntoConstraints = false,
                IsEnabled = _viewModel.IsAvailable
            };
            offsetStepper.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            offsetStepper.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
            AddSubview(offsetStepper);

            // The two containers are held in no field, so adding them here is the only thing that
            // disposes them.
            _disposables.Add(scaleLabel);
            _disposables.Add(scaleEntry);
            _disposables.Add(scaleStepper);
            _disposables.Add(scaleContainer);
            _disposables.Add(offsetLabel);
            _disposables.Add(offsetEntry);
            _disposables.Add(offsetStepper);
            _disposables.Add(offsetContainer);

            // Vertical stack: label height 15, gap 5, stepper height 22, gap 15, label height 15,
            // gap 5, stepper height 22. Because the last stepper is pinned to the bottom, the
            // fixed content totals 99 points of height. Labels span the full width. Steppers are
            // left-aligned at half the width, so a 200-point-wide view gives 100-point steppers.
            AddConstraints(new[]
            {
                //scaleLabel
                NSLayoutConstraint.Create(scaleLabel, NSLayoutAttribute.Top,
                                          NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(scaleLabel, NSLayoutAttribute.Left,
                                          NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(scaleLabel, NSLayoutAttribute.Right,
                                          NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(scaleLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 15),

                //scaleStepper
                NSLayoutConstraint.Create(scaleStepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, scaleLabel,
                                          NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(scaleStepper, NSLayoutAttribute.Left,
                                          NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(scaleStepper, NSLayoutAttribute.Width,
                                          NSLayoutRelation.Equal, this, NSLayoutAttribute.Width, 0.5f, 0),
                NSLayoutConstraint.Create(scaleStepper, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),

                //offsetLabel
                NSLayoutConstraint.Create(offsetLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, scaleStepper,
                                          NSLayoutAttribute.Bottom, 1, 15),
                NSLayoutConstraint.Create(offsetLabel, NSLayoutAttribute.Left,
                                          NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(offsetLabel, NSLayoutAttribute.Right,
                                          NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(offsetLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 15),

                //offsetStepper
                NSLayoutConstraint.Create(offsetStepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, offsetLabel,
                                          NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(offsetStepper, NSLayoutAttribute.Left,
                                          NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(offsetStepper, NSLayoutAttribute.Width,
                                          NSLayoutRelation.Equal, this, NSLayoutAttribute.Width, 0.5f, 0),
                NSLayoutConstraint.Create(offsetStepper, NSLayoutAttribute.Bottom,
                                          NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(offsetStepper, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22)
            });
        }

        private void InitialiseBindings()
        {
            // The label text comes from the resource key. The returned subscription is kept so it
            // stops when the view is disposed.
            _disposables.Add(scaleLabel.Localize("Channel.AxisScale"));

            // The entry text is recomputed through FormatEngineeringNumberText from Scale, which
            // is listed as the dependency expression. Offset below uses FormatEngineeringNumber
            // instead.
            _disposables.Add(scaleEntry.Localize(() => scaleEntry.Text, _viewModel,
                                                 new Expression<Func<object>>[] { () => _viewModel.Scale },
                                                 ValueConverters.FormatEngineeringNumberText));

            // The right button runs ScaleNext and the left runs ScalePrevious. Stepping therefore
            // changes Scale in the view model, and the text binding above then refreshes the
            // entry.
            _disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(scaleStepper.RightButton, _viewModel.ScaleNext));

            _disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(scaleStepper.LeftButton, _viewModel.ScalePrevious));

            // Keeps the stepper's IsEnabled following IsAvailable after construction. The
            // initializer set only the starting value.
            _disposables.Add(scaleStepper.AttachPropertyUp(() => scaleStepper.IsEnabled, _viewModel,
                                                           () => _viewModel.IsAvailable));

            _disposables.Add(scaleEntry.AttachPropertyUp(() => scaleEntry.IsEnabled, _viewModel, () => _viewModel.IsAvailable));

            _disposables.Add(offsetLabel.Localize("Channel.AxisOffset"));

            // Offset counterpart of the scale text binding, formatted with
            // FormatEngineeringNumber.
            _disposables.Add(offsetEntry.Localize(() => offsetEntry.Text, _viewModel,
                                                  new Expression<Func<object>>[] { () => _viewModel.Offset },
                                                  ValueConverters.FormatEngineeringNumber));

            // The right button runs OffsetNext and the left runs OffsetPrevious, mirroring the
            // scale stepper.
            _disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(offsetStepper.RightButton, _viewModel.OffsetNext));

            _disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(offsetStepper.LeftButton, _viewModel.OffsetPrevious));

            // Both offset controls follow IsAvailable, as the scale controls do.
            _disposables.Add(offsetStepper.AttachPropertyUp(() => offsetStepper.IsEnabled, _viewModel,
                                                            () => _viewModel.IsAvailable));

            _disposables.Add(offsetEntry.AttachPropertyUp(() => offsetEntry.IsEnabled, _viewModel, () => _viewModel.IsAvailable));
        }

        protected override void Dispose(bool disposing)
        {
            // Managed children and subscriptions are released only on an explicit dispose, not
            // when called from a finalizer. The base class is called in both cases.
            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
