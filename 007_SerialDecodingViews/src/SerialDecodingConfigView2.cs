/*
 * Builds a configuration panel with a data source view across the top and three columns below it
 * for invert, threshold and hysteresis, each a label above a 22-point-high control. The
 * constructor calls BuildView, which creates the subviews, keeps the controls in fields and lays
 * everything out with constraints. It then calls AttachProperties, which binds text, stepper
 * commands and enabled states to the one shared view model. Each view, binding and subscription
 * created here goes into a single CompositeDisposable, and Dispose removes the two click handlers
 * before disposing that collection.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.DataSource;

namespace SerialDecodingViews
{
    /// <summary>
    /// Auto-layout NSView whose controls all read from and write to one
    /// EdgeSerialDataSourceViewModel passed in at construction.
    /// </summary>
    public class SerialDecodingConfigView2 : NSView
    {
        /// <summary>
        /// Shared by every binding, command and subscription in this view; the threshold text box
        /// also takes it as its ThresholdSerialDataSourceViewModel source.
        /// </summary>
        private readonly EdgeSerialDataSourceViewModel _viewModel;
        /// <summary>
        /// Owns the subviews, bindings and subscriptions, so one Dispose call releases them
        /// together.
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable();
        /// <summary>
        /// Vertical gap between the bottom of the data source view and the three column labels.
        /// </summary>
        private readonly int _separation = 1;
        private RangeInputView<EdgeSerialDataSourceViewModel> _hysteresisTextBox;
        private RangeInputView<ThresholdSerialDataSourceViewModel> _thresholdTextBox;
        /// <summary>
        /// Holds the ScrollButtons built in BuildThresholdRow; the same object is the threshold row
        /// in the layout and supplies the increase and decrease buttons.
        /// </summary>
        private StepperView _thresholdButton;
        private StepperView _hysteresisButton;
        private BoundView<EdgeSerialDataSourceViewModel> _invertButton;
        /// <summary>
        /// Transparent button that wraps the threshold text box; clicking it refreshes the box
        /// while threshold editing is enabled.
        /// </summary>
        private NSButton _thresholdIncrement;
        private NSButton _hysteresisIncrement;

        /// <summary>
        /// BuildView must run first: AttachProperties reads the text box, stepper and invert fields
        /// that BuildView assigns, and would dereference null fields if the order were swapped.
        /// </summary>
        public SerialDecodingConfigView2(EdgeSerialDataSourceViewModel viewModel)
        {
            _viewModel = viewModel;
            BuildView();
            AttachProperties();
        }

        private void BuildView()
        {
            // Turns off autoresizing-mask constraints so the explicit constraints below fully
            // decide this view's frame inside its parent.
            TranslatesAutoresizingMaskIntoConstraints = false;
            var dataSourceView = new AnalogSerialDataSourceView(_viewModel) {TranslatesAutoresizingMaskIntoConstraints = false};
            _disposable.Add(dataSourceView);
            AddSubview(dataSourceView);
            var invertLabel = CreateLabel("SerialDecoding.Invert");
            AddSubview(invertLabel);
            // Bound control that holds the Off and On option buttons created just below.
            _invertButton = new BoundView<EdgeSerialDataSourceViewModel>(_viewModel, default(BindingMode), ConstantTable.a(109));
            _disposable.Add(_invertButton);
            AddSubview(_invertButton);
            // Off runs the InvertOff command and is tied to IsNotInverted; On mirrors it with
            // InvertOn and IsInverted.
            var offButton = _invertButton.Bind(_viewModel.InvertOff, _vm => _vm.IsNotInverted, "CommonTerms.Off",
                null, null, null, true, true, false, -1, -1);
            offButton.TextAlignment = NSTextAlignment.Center;
            _disposable.Add(offButton);
            var onButton = _invertButton.Bind(_viewModel.InvertOn, _vm => _vm.IsInverted, "CommonTerms.On",
                null, null, null, true, false, true, -1, -1);
            onButton.TextAlignment = NSTextAlignment.Center;
            _disposable.Add(onButton);
            var thresholdLabel = CreateLabel("SerialDecoding.Threshold");
            AddSubview(thresholdLabel);
            var thresholdRow = BuildThresholdRow();
            AddSubview(thresholdRow);
            var hysteresisLabel = CreateLabel("SerialDecoding.Hysteresis");
            AddSubview(hysteresisLabel);
            // The info button carries a context help key and an icon key and sits beside the
            // hysteresis label.
            var infoButton = new InfoPopoverButton("ContextHelp.SerialDecodingHysteresis", "IconsImages.General_InfoButton_alpha_40x40");
            _disposable.Add(infoButton);
            AddSubview(infoButton);
            var hysteresisRow = BuildHysteresisRow();
            AddSubview(hysteresisRow);
            // Layout, left to right: invert button at the left edge, threshold row 14 points to
            // its right, hysteresis row 14 points further right and pinned to the right edge. All
            // three are 22 high with bottoms on this view's bottom, and each label sits 1 point
            // below the data source view with its control 5 points below the label. So if the data
            // source view is 100 high and a label is 17 high, this view is 100 + 1 + 17 + 5 + 22 =
            // 145 high. The info button is placed after the hysteresis label, offset by
            // SpacingMetrics.TrailingInset, with its bottom aligned to the label's bottom.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(dataSourceView, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Top,1, 0),
                NSLayoutConstraint.Create(dataSourceView, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Left,1, 0),
                NSLayoutConstraint.Create(dataSourceView, NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Right,1, 0),
                NSLayoutConstraint.Create(invertLabel, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, dataSourceView, NSLayoutAttribute.Bottom,1, _separation),
                NSLayoutConstraint.Create(invertLabel, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, _invertButton, NSLayoutAttribute.Left,1, 0),
                NSLayoutConstraint.Create(invertLabel, NSLayoutAttribute.Right,
                    NSLayoutRelation.LessThanOrEqual, _invertButton, NSLayoutAttribute.Right,1, 0),
                NSLayoutConstraint.Create(_invertButton, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, invertLabel, NSLayoutAttribute.Bottom,1, 5),
                NSLayoutConstraint.Create(_invertButton, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Left,1, 0),
                NSLayoutConstraint.Create(_invertButton, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom,1, 0),
                NSLayoutConstraint.Create(_invertButton, NSLayoutAttribute.Height,
                    NSLayoutRelation.Equal, 1, 22),
                NSLayoutConstraint.Create(_invertButton, NSLayoutAttribute.Width,
                    NSLayoutRelation.Equal, thresholdRow, NSLayoutAttribute.Width,1, -1),
                NSLayoutConstraint.Create(thresholdLabel, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, dataSourceView, NSLayoutAttribute.Bottom,1, _separation),
                NSLayoutConstraint.Create(thresholdLabel, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, thresholdRow, NSLayoutAttribute.Left,1, 0),
                NSLayoutConstraint.Create(thresholdLabel, NSLayoutAttribute.Right,
                    NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Right,1, 0),
                NSLayoutConstraint.Create(thresholdRow, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, thresholdLabel, NSLayoutAttribute.Bottom,1, 5),
                NSLayoutConstraint.Create(thresholdRow, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, _invertButton, NSLayoutAttribute.Right,1, 14),
                NSLayoutConstraint.Create(thresholdRow, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom,1, 0),
                NSLayoutConstraint.Create(thresholdRow, NSLayoutAttribute.Height,
                    NSLayoutRelation.Equal, 1, 22),
                NSLayoutConstraint.Create(thresholdRow, NSLayoutAttribute.Width,
                    NSLayoutRelation.Equal, hysteresisRow, NSLayoutAttribute.Width,1, -1),
                NSLayoutConstraint.Create(hysteresisLabel, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, dataSourceView, NSLayoutAttribute.Bottom,1, _separation),
                NSLayoutConstraint.Create(hysteresisLabel, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, hysteresisRow, NSLayoutAttribute.Left,1, 0),
                NSLayoutConstraint.Create(infoButton, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, hysteresisLabel, NSLayoutAttribute.Right,1, SpacingMetrics.TrailingInset),
                NSLayoutConstraint.Create(infoButton, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, dataSourceView, NSLayoutAttribute.Bottom,1, 0),
                NSLayoutConstraint.Create(infoButton, NSLayoutAttribute.Right,
                    NSLayoutRelation.LessThanOrEqual, hysteresisRow, NSLayoutAttribute.Right,1, 0),
                NSLayoutConstraint.Create(infoButton, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal, hysteresisLabel, NSLayoutAttribute.Bottom,1, 0),
                NSLayoutConstraint.Create(hysteresisRow, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, hysteresisLabel, NSLayoutAttribute.Bottom,1, 5),
                NSLayoutConstraint.Create(hysteresisRow, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, thresholdRow, NSLayoutAttribute.Right,1, 14),
                NSLayoutConstraint.Create(hysteresisRow, NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Right,1, 0),
                NSLayoutConstraint.Create(hysteresisRow, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom,1, 0),
                NSLayoutConstraint.Create(hysteresisRow, NSLayoutAttribute.Height,
                    NSLayoutRelation.Equal, 1, 22),
                NSLayoutConstraint.Create(hysteresisRow, NSLayoutAttribute.Width,
                    NSLayoutRelation.Equal, _invertButton, NSLayoutAttribute.Width,1, -1)
            });
        }

        /// <summary>
        /// Three kinds of wiring: text bindings that show Threshold and Hysteresis as formatted
        /// numbers, command bindings for the stepper buttons, and subscriptions that follow the
        /// three enabled flags. All are added to the composite so they end with the view.
        /// </summary>
        private void AttachProperties()
        {
            // When InvertEnabled changes, OnInvertEnabledChanged updates IsActive on the invert
            // control.
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.InvertEnabled, OnInvertEnabledChanged));
            // Re-formats the threshold text box from Threshold through FormatEngineeringNumber;
            // the expression array names the property whose changes drive the update.
            _disposable.Add(CocoaLocalisationExtensions.Localize(_thresholdTextBox, () => _thresholdTextBox.Text, _viewModel,
                new Expression<Func<object>>[] {() => _viewModel.Threshold}, ValueConverters.FormatEngineeringNumber));
            _disposable.Add(CocoaLocalisationExtensions.Localize(_hysteresisTextBox, () => _hysteresisTextBox.Text, _viewModel,
                new Expression<Func<object>>[] {() => _viewModel.Hysteresis}, ValueConverters.FormatEngineeringNumber));
            // RightButton and LeftButton of each stepper view are used as the increase
            // and decrease buttons here. The same two members also get their bezel style set when
            // the rows are built.
            _disposable.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_thresholdButton.RightButton,
                _viewModel.IncreaseThreshold));
            _disposable.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_thresholdButton.LeftButton,
                _viewModel.DecreaseThreshold));
            // Registered after the threshold commands; the handler switches the stepper and the
            // text box together.
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.ThresholdEnabled, OnThresholdEnabledChanged));
            _disposable.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_hysteresisButton.RightButton,
                _viewModel.IncreaseHysteresis));
            _disposable.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_hysteresisButton.LeftButton,
                _viewModel.DecreaseHysteresis));
            _disposable.Add(_viewModel.AttachMethodUp(() => _viewModel.HysteresisEnabled, OnHysteresisEnabledChanged));
            // Copies the current enabled flags directly so the controls match the view model at
            // once; the subscriptions above react to values set later.
            _invertButton.IsActive = _viewModel.InvertEnabled;
            _thresholdTextBox.IsEnabled = _viewModel.ThresholdEnabled;
            _thresholdButton.IsEnabled = _viewModel.ThresholdEnabled;
            _hysteresisTextBox.IsEnabled = _viewModel.HysteresisEnabled;
            _hysteresisButton.IsEnabled = _viewModel.HysteresisEnabled;
        }

        /// <summary>
        /// Builds the threshold control: a text box centred inside a transparent button, and that
        /// button wrapped in a ScrollButtons whose side buttons become the decrease and increase
        /// steppers. The returned stepper view is the row that BuildView lays out.
        /// </summary>
        private NSView BuildThresholdRow()
        {
            // Transparent, so only the text box inside it is drawn while the button's bounds still
            // take clicks.
            _thresholdIncrement = new NSButton {TranslatesAutoresizingMaskIntoConstraints = false, Transparent = true};
            _disposable.Add(_thresholdIncrement);
            // Removed again in Dispose before the composite disposes the button.
            _thresholdIncrement.Activated += OnThresholdButton;
            // Edits Threshold within ThresholdRange; unlike the hysteresis box its popup is off
            // and it starts enabled, though AttachProperties then sets the enabled state from the
            // view model.
            _thresholdTextBox = new RangeInputView<ThresholdSerialDataSourceViewModel>(_viewModel,
                _vm => _vm.Threshold,
                _vm => _vm.ThresholdRange, 3, null)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                IsBordered = false,
                TextAlignment = NSTextAlignment.Center,
                IsPopupEnabled = false,
                IsEnabled = true,
                IsBezeled = false,
                HasBackground = false,
                TextFont = AppFonts.SystemFontMedium
            };
            _disposable.Add(_thresholdTextBox);
            _thresholdIncrement.AddSubview(_thresholdTextBox);
            // The inequality constraints keep the text box inside the button, and the centre
            // constraints hold it in the middle, so the box keeps its natural size and stays
            // centred however wide the row is.
            _thresholdIncrement.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_thresholdTextBox, NSLayoutAttribute.Top,
                    NSLayoutRelation.GreaterThanOrEqual, _thresholdIncrement, NSLayoutAttribute.Top,1, 0),
                NSLayoutConstraint.Create(_thresholdTextBox, NSLayoutAttribute.Left,
                    NSLayoutRelation.GreaterThanOrEqual, _thresholdIncrement, NSLayoutAttribute.Left,1, 0),
                NSLayoutConstraint.Create(_thresholdTextBox, NSLayoutAttribute.Right,
                    NSLayoutRelation.LessThanOrEqual, _thresholdIncrement, NSLayoutAttribute.Right,1, 0),
                NSLayoutConstraint.Create(_thresholdTextBox, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.LessThanOrEqual, _thresholdIncrement, NSLayoutAttribute.Bottom,1, 0),
                NSLayoutConstraint.Create(_thresholdTextBox, NSLayoutAttribute.CenterX,
                    NSLayoutRelation.Equal, _thresholdIncrement, NSLayoutAttribute.CenterX,1, 0),
                NSLayoutConstraint.Create(_thresholdTextBox, NSLayoutAttribute.CenterY,
                    NSLayoutRelation.Equal, _thresholdIncrement, NSLayoutAttribute.CenterY,1, 0)
            });
            // ButtonWidth 16 is set only for the threshold stepper; the hysteresis stepper keeps
            // the ScrollButtons default.
            _thresholdButton = new ScrollButtons(_thresholdIncrement, true)
                {TranslatesAutoresizingMaskIntoConstraints = false, ButtonWidth = 16};
            // Square bezels on both side buttons, matching the hysteresis row.
            _thresholdButton.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            _thresholdButton.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
            _disposable.Add(_thresholdButton);
            return _thresholdButton;
        }

        /// <summary>
        /// Same structure as BuildThresholdRow for Hysteresis and HysteresisRange, except the text
        /// box has its popup enabled, starts disabled and the stepper keeps its default button
        /// width.
        /// </summary>
        private NSView BuildHysteresisRow()
        {
            _hysteresisIncrement = new NSButton {TranslatesAutoresizingMaskIntoConstraints = false, Transparent = true};
            _disposable.Add(_hysteresisIncrement);
            _hysteresisIncrement.Activated += OnHysteresisButton;
            _hysteresisTextBox = new RangeInputView<EdgeSerialDataSourceViewModel>(_viewModel,
                _vm => _vm.Hysteresis,
                _vm => _vm.HysteresisRange, 3, null)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                IsBordered = false,
                TextAlignment = NSTextAlignment.Center,
                IsPopupEnabled = true,
                IsEnabled = false,
                IsBezeled = false,
                HasBackground = false,
                TextFont = AppFonts.SystemFontMedium
            };
            _disposable.Add(_hysteresisTextBox);
            // Added as a subview of the transparent button, so clicks on the row around the text
            // reach OnHysteresisButton.
            _hysteresisIncrement.AddSubview(_hysteresisTextBox);
            _hysteresisIncrement.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_hysteresisTextBox, NSLayoutAttribute.Top,
                    NSLayoutRelation.GreaterThanOrEqual, _hysteresisIncrement, NSLayoutAttribute.Top,1, 0),
                NSLayoutConstraint.Create(_hysteresisTextBox, NSLayoutAttribute.Left,
                    NSLayoutRelation.GreaterThanOrEqual, _hysteresisIncrement, NSLayoutAttribute.Left,1, 0),
                NSLayoutConstraint.Create(_hysteresisTextBox, NSLayoutAttribute.Right,
                    NSLayoutRelation.LessThanOrEqual, _hysteresisIncrement, NSLayoutAttribute.Right,1, 0),
                NSLayoutConstraint.Create(_hysteresisTextBox, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.LessThanOrEqual, _hysteresisIncrement, NSLayoutAttribute.Bottom,1, 0),
                NSLayoutConstraint.Create(_hysteresisTextBox, NSLayoutAttribute.CenterX,
                    NSLayoutRelation.Equal, _hysteresisIncrement, NSLayoutAttribute.CenterX,1, 0),
                NSLayoutConstraint.Create(_hysteresisTextBox, NSLayoutAttribute.CenterY,
                    NSLayoutRelation.Equal, _hysteresisIncrement, NSLayoutAttribute.CenterY,1, 0)
            });
            _hysteresisButton = new ScrollButtons(_hysteresisIncrement, true)
                {TranslatesAutoresizingMaskIntoConstraints = false};
            _hysteresisButton.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            _hysteresisButton.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
            _disposable.Add(_hysteresisButton);
            return _hysteresisButton;
        }

        /// <summary>
        /// Creates a read-only label with no bezel, border or background, its text set from a
        /// localisation key.
        /// </summary>
        private NSView CreateLabel(string key)
        {
            var label = new ThemedTextField2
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
            // Both the label and its localisation binding are added to the composite so neither
            // outlives the view.
            _disposable.Add(label);
            _disposable.Add(CocoaLocalisationExtensions.Localize(label, key));
            return label;
        }

        /// <summary>
        /// Click handler of the transparent threshold button; when threshold editing is off the
        /// click does nothing.
        /// </summary>
        private void OnThresholdButton(object sender, EventArgs e)
        {
            if (_viewModel.ThresholdEnabled)
            {
                _thresholdTextBox.Refresh();
            }
        }

        /// <summary>
        /// Same as OnThresholdButton, checked against HysteresisEnabled.
        /// </summary>
        private void OnHysteresisButton(object sender, EventArgs e)
        {
            if (_viewModel.HysteresisEnabled)
            {
                _hysteresisTextBox.Refresh();
            }
        }

        /// <summary>
        /// Called by the InvertEnabled subscription; it toggles IsActive on the bound control, not
        /// the Enabled state of its buttons.
        /// </summary>
        private void OnInvertEnabledChanged(bool value)
        {
            _invertButton.IsActive = value;
        }

        /// <summary>
        /// Enables or disables the stepper and the text box together so neither can change
        /// Threshold while the other is locked.
        /// </summary>
        private void OnThresholdEnabledChanged(bool value)
        {
            _thresholdButton.IsEnabled = value;
            _thresholdTextBox.IsEnabled = value;
        }

        /// <summary>
        /// Same pairing as the threshold handler, for the hysteresis stepper and text box.
        /// </summary>
        private void OnHysteresisEnabledChanged(bool value)
        {
            _hysteresisButton.IsEnabled = value;
            _hysteresisTextBox.IsEnabled = value;
        }

        /// <summary>
        /// Managed cleanup runs only when disposing is true; the base class runs its own Dispose
        /// afterwards in either case.
        /// </summary>
        protected override void
            Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handlers are detached before the composite disposes the buttons they are
                // attached to.
                _thresholdIncrement.Activated -= OnThresholdButton;
                _hysteresisIncrement.Activated -= OnHysteresisButton;
                _disposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
