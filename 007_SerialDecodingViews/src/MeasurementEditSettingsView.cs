/*
 * Builds the settings panel for editing a measurement as a vertical stack of sections, each wiring
 * its controls to one shared view model through bindings, localization and change subscriptions.
 * Configure runs once from the constructor and decides from view-model flags which optional
 * sections exist. The measurement-window section's visibility is recomputed whenever the selected
 * scope, the ruler-threshold choice or the window-visibility flag changes. Every control and
 * subscription goes into one CompositeDisposable, which is released together when the view is
 * disposed with disposing set to true.
 */
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Measurements;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;
using System;
using System.Reactive.Disposables;
using System.Linq.Expressions;
using AppKit;
using Foundation;
using Velbebex.Services.Themes;
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Ranges;
using Velbebex.Common.Types.Engineering;

namespace SerialDecodingViews
{
    /// <summary>
    /// Themed container whose whole control tree is built in the constructor; the sections present
    /// are fixed at that point.
    /// </summary>
    public class MeasurementEditSettingsView : ThemedView
    {
        /// <summary>
        /// Source of every bound value and command in this view; each section reads and subscribes
        /// to it directly.
        /// </summary>
        private readonly MeasurementEditSettingsViewModel viewModel;
        /// <summary>
        /// The measurement-window section, kept so the visibility handlers can hide or show it
        /// after construction; it is assigned in Configure from the return value of
        /// GetMeasurementWindowOptions.
        /// </summary>
        private NSView win;
        /// <summary>
        /// Owns every text field, grid, input and subscription created below, so a single Dispose
        /// releases them all.
        /// </summary>
        readonly CompositeDisposable disposables = new CompositeDisposable();

        public MeasurementEditSettingsView(MeasurementEditSettingsViewModel viewModel)
            : base()
        {
            this.viewModel = viewModel;
            this.Configure();
            // Runs after Configure, so whatever change notifications it produces reach
            // subscriptions that are already attached.
            this.viewModel.Invalidate();
        }

        private void Configure()
        {
            // A one-point border plus panel themes frames the section stack, and constraint-based
            // layout is used in place of autoresizing masks.
            this.BorderWidth = 1;
            this.BorderTheme = ThemeArgs.PanelBackground;
            this.BackgroundTheme = ThemeArgs.PanelBorder;
            this.TranslatesAutoresizingMaskIntoConstraints = false;

            // Sections stack top to bottom, with 23 points between neighbours.
            NSStackView outerStack = new ThemedStackView
            {
                Orientation = NSUserInterfaceLayoutOrientation.Vertical,
                Distribution = NSStackViewDistribution.Fill,
                Spacing = 23,
                TranslatesAutoresizingMaskIntoConstraints = false,
            };
            this.AddSubview(outerStack);
            // Insets the stack 9 points on every side; the bottom and right constants are negative
            // because each constraint computes stack edge = view edge + constant. For a view 300
            // points tall, the stack runs from 9 to 291, giving it 282 points.
            this.AddConstraints(new[] {
                NSLayoutConstraint.Create(outerStack, NSLayoutAttribute.Top,     NSLayoutRelation.Equal, this, NSLayoutAttribute.Top,     1, 9),
                NSLayoutConstraint.Create(outerStack, NSLayoutAttribute.Left,    NSLayoutRelation.Equal, this, NSLayoutAttribute.Left,    1, 9),
                NSLayoutConstraint.Create(outerStack, NSLayoutAttribute.Bottom,  NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom,  1, -9),
                NSLayoutConstraint.Create(outerStack, NSLayoutAttribute.Right,   NSLayoutRelation.Equal, this, NSLayoutAttribute.Right,   1, -9),
            });

            // The heading, channel, scope and window sections are always added; the remaining ones
            // depend on flags read only once, so toggling those flags later neither adds nor
            // removes sections.
            this.AddWithDivider(outerStack, this.GetHeading());
            this.AddWithDivider(outerStack, this.GetChannelChoices());
            this.AddWithDivider(outerStack, this.GetScopeOptions());
            this.AddWithDivider(outerStack, this.win = this.GetMeasurementWindowOptions());
            // The 80/20% and 90/10% ruler choice appears only when ThresholdUsed is true.
            if (this.viewModel.ThresholdUsed)
            {
                this.AddWithDivider(outerStack, this.GetRulerOptions());
            }
            // Threshold source and hysteresis controls appear only for signal measurements, and
            // always as a pair.
            if (this.viewModel.IsSignalMeasurement)
            {
                this.AddWithDivider(outerStack, this.GetThresholdOptions());
                this.AddWithDivider(outerStack, this.GetHysteresisControl());
            }
        }
        /// <summary>
        /// Appends a section to the vertical stack and pins its left and right edges to the
        /// stack's, so each section fills the stack's width; vertical placement and spacing come
        /// from the stack.
        /// </summary>
        private void AddWithDivider(NSStackView stack, NSView thing)
        {
            stack.AddArrangedSubview(thing);
            stack.AddConstraints(new[] {
                NSLayoutConstraint.Create(thing, NSLayoutAttribute.Left,     NSLayoutRelation.Equal, stack, NSLayoutAttribute.Left,     1, 0),
                NSLayoutConstraint.Create(thing, NSLayoutAttribute.Right,    NSLayoutRelation.Equal, stack, NSLayoutAttribute.Right,    1, 0),
            });
        }

        /// <summary>
        /// Large centered title whose text is localized from a key built from the view model's
        /// Heading.
        /// </summary>
        private NSView GetHeading()
        {
            var textField = this.NewTextField();
            textField.Font = AppFonts.SystemFontLarge;
            textField.Alignment = NSTextAlignment.Center;
            this.disposables.Add(textField);
            // The key string is interpolated once, here, so a Heading of "X" yields
            // "Measurements.X" and later Heading changes do not alter the key.
            this.disposables.Add(textField.Localize(() => textField.StringValue, $"Measurements.{this.viewModel.Heading}"));
            return textField;
        }

        /// <summary>
        /// A label above a grid of channel choices; the grid's bottom is pinned to the parent, so
        /// the parent's height is label height + 5 + grid height.
        /// </summary>
        private NSView GetChannelChoices()
        {
            var parent = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };
            var control = this.NewTextField();
            this.disposables.Add(control);
            this.disposables.Add(control.Localize("Measurements.channelLabel.Text"));
            // ChannelChoices is passed as a lambda so the grid can re-read it, and each choice is
            // shown through the localization key "Channel.Sources.{choice}".
            var choices = new ChoiceGridView(
                this.viewModel,
                () => this.viewModel.ChannelChoices,
                this.viewModel.ChannelColumns,
                choice => $"Channel.Sources.{choice}")
            { TranslatesAutoresizingMaskIntoConstraints = false, };
            this.disposables.Add(choices);
            parent.AddSubview(control);
            parent.AddSubview(choices);
            parent.AddConstraints(new[] {
                NSLayoutConstraint.Create(control, NSLayoutAttribute.Top,      NSLayoutRelation.Equal, parent, NSLayoutAttribute.Top,      1, 0),
                NSLayoutConstraint.Create(control, NSLayoutAttribute.Left,     NSLayoutRelation.Equal, parent, NSLayoutAttribute.Left,     1, 0),
                NSLayoutConstraint.Create(control, NSLayoutAttribute.Right,    NSLayoutRelation.Equal, parent, NSLayoutAttribute.Right,    1, 0),
                NSLayoutConstraint.Create(choices, NSLayoutAttribute.Top,      NSLayoutRelation.Equal, control, NSLayoutAttribute.Bottom,  1, 5),
                NSLayoutConstraint.Create(choices, NSLayoutAttribute.Left,     NSLayoutRelation.Equal, parent, NSLayoutAttribute.Left,     1, 0),
                NSLayoutConstraint.Create(choices, NSLayoutAttribute.Right,    NSLayoutRelation.Equal, parent, NSLayoutAttribute.Right,    1, 0),
                NSLayoutConstraint.Create(choices, NSLayoutAttribute.Bottom,   NSLayoutRelation.Equal, parent, NSLayoutAttribute.Bottom,   1, 0),
            });
            return parent;
        }

        /// <summary>
        /// Scope picker: a label above a two-way selection grid bound to SelectedScope, hidden as a
        /// whole when the view model says the scope option is not visible.
        /// </summary>
        private NSView GetScopeOptions()
        {
            var parent = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };
            var label = this.NewTextField();
            // The label's cell wraps rather than scrolls.
            label.Cell.Wraps = true;
            label.Cell.Scrollable = false;
            this.disposables.Add(label);
            this.disposables.Add(label.Localize("Measurements.scopeLabel.Text"));
            // ScopeChoices supplies the items and SelectedScope holds the chosen one; each item's
            // text comes from the key "Measurements.{choice}".
            var scopeChoices = new CollectionGridView<MeasurementEditSettingsViewModel>(
                this.viewModel,
                vm => vm.SelectedScope,
                vm => vm.ScopeChoices,
                choice => $"Measurements.{choice}",
                null,
                BindingMode.Default,
                false,
                2,
                null,
                -1,
                -1);
            this.disposables.Add(scopeChoices);
            parent.AddSubview(label);
            parent.AddSubview(scopeChoices);
            parent.AddConstraints(new[] {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(scopeChoices, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(scopeChoices, NSLayoutAttribute.Left, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(scopeChoices, NSLayoutAttribute.Right, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(scopeChoices, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Bottom, 1, 0),
            });
            // Hides the whole scope section, label included, whenever
            // IsMeasurementScopeOptionVisible is false.
            this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.IsMeasurementScopeOptionVisible, visible => parent.Hidden = !visible));
            return parent;
        }

        /// <summary>
        /// Measurement-window picker laid out like the channel section, with the same column count
        /// taken from ChannelColumns and no label formatter.
        /// </summary>
        private NSView GetMeasurementWindowOptions()
        {
            var parent = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };
            var label = this.NewTextField();
            label.Cell.Wraps = true;
            label.Cell.Scrollable = false;
            this.disposables.Add(label);
            this.disposables.Add(label.Localize("Measurements.RulerView"));
            var windowOptionChoices = new ChoiceGridView(
                this.viewModel,
                () => this.viewModel.MeasurementWindows,
                this.viewModel.ChannelColumns,
                null)
            { TranslatesAutoresizingMaskIntoConstraints = false, };
            this.disposables.Add(windowOptionChoices);
            parent.AddSubview(label);
            parent.AddSubview(windowOptionChoices);
            parent.AddConstraints(new[] {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(windowOptionChoices, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(windowOptionChoices, NSLayoutAttribute.Left, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(windowOptionChoices, NSLayoutAttribute.Right, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(windowOptionChoices, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Bottom, 1, 0),
            });
            // Three change sources feed one visibility rule: a new scope, a change to the
            // ruler-threshold choice, or a change to the window-visibility flag each end in
            // ShowSelectChannelRulesView2.
            this.disposables.Add(this.AttachMethodUp(this.viewModel, () => this.viewModel.SelectedScope, this.ScopeController));
            this.disposables.Add(this.AttachMethodUp(this.viewModel, () => this.viewModel.UseRulerThreshold, this.RulerController));
            this.disposables.Add(this.viewModel.AttachMethodUp(() => this.viewModel.IsMeasurementWindowOptionVisible, this.ShowSelectChannelRulesView));
            return parent;
        }
        /// <summary>
        /// Ruler percentage choice: two radio-style entries, 80/20% and 90/10%, each binding a
        /// command to run when picked and a boolean that marks it selected.
        /// </summary>
        private NSView GetRulerOptions()
        {
            var parent = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };
            var label = this.NewTextField();
            this.disposables.Add(label);
            this.disposables.Add(label.Localize("Measurements._thresholdlabel1.Text"));
            var radio1 = new BoundView<MeasurementEditSettingsViewModel>(this.viewModel, BindingMode.Default, 5);
            this.disposables.Add(radio1);
            // Picking this entry runs SetThresholdToTwenty, and IsThresholdTwenty drives its
            // checked state; the next line does the same with the ten-percent pair.
            radio1.Bind(this.viewModel.SetThresholdToTwenty, vm => vm.IsThresholdTwenty, "80/20%", null, null, null, true, true, false, -1, -1).Alignment = NSTextAlignment.Center;
            radio1.Bind(this.viewModel.SetThresholdToTen, vm => vm.IsThresholdTen, "90/10%", null, null, null, true, false, true, -1, -1).Alignment = NSTextAlignment.Center;

            parent.AddSubview(label);
            parent.AddSubview(radio1);
            parent.AddConstraints(new[] {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(radio1, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(radio1, NSLayoutAttribute.Left, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(radio1, NSLayoutAttribute.Right, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(radio1, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Bottom, 1, 0),
            });
            return parent;
        }

        /// <summary>
        /// Threshold source choice between automatic detection and channel rulers, built the same
        /// way as the ruler options.
        /// </summary>
        private NSView GetThresholdOptions()
        {
            var parent = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };
            var label = this.NewTextField();
            this.disposables.Add(label);
            this.disposables.Add(label.Localize("Measurements._thresholdlabel1.Text"));
            var radio1 = new BoundView<MeasurementEditSettingsViewModel>(this.viewModel, BindingMode.Default, 5);
            this.disposables.Add(radio1);
            radio1.Bind(this.viewModel.SetAutomaticThreshold, vm => vm.UseAutomaticThreshold, "Measurements._automaticRadioButton.Text", null, null, null, true, true, false, -1, -1).Alignment = NSTextAlignment.Center;
            // UseRulerThreshold is also observed by the measurement-window section, so picking
            // this entry can show or hide that section through RulerController.
            radio1.Bind(this.viewModel.SetRulerThreshold, vm => vm.UseRulerThreshold, "Measurements._useChannelRulersRadioButton.Text", null, null, null, true, false, true, -1, -1).Alignment = NSTextAlignment.Center;

            parent.AddSubview(label);
            parent.AddSubview(radio1);
            parent.AddConstraints(new[] {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(radio1, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(radio1, NSLayoutAttribute.Left, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(radio1, NSLayoutAttribute.Right, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(radio1, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, parent, NSLayoutAttribute.Bottom, 1, 0),
            });
            return parent;
        }

        /// <summary>
        /// Hysteresis editor: a label above a numeric input flanked by decrease and increase
        /// buttons, taking the left half of the section.
        /// </summary>
        private NSView GetHysteresisControl()
        {
            var control = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };

            var label = this.NewTextField();
            this.disposables.Add(label);
            this.disposables.Add(label.Localize("Measurements._hysteresisLabel.Text"));

            // Edits HysteresisPercent within HysteresisRange; the typed null picks the constructor
            // overload that takes that collection type.
            var hysteresisInput = new RangeInputView<MeasurementEditSettingsViewModel>(
                this.viewModel,
                vm => vm.HysteresisPercent,
                vm => vm.HysteresisRange,
                3,
                (ISynchronizedCollection<ViewModelBase>)null)
            {
                IsPopupEnabled = true,
                IsEnabled = true,
                TranslatesAutoresizingMaskIntoConstraints = false,
                HasBackground = false,
                TextAlignment = NSTextAlignment.Center,
                TextFont = AppFonts.SystemFont,
            };
            this.disposables.Add(hysteresisInput);
            // The displayed text is reformatted with FormatEngineeringNumber each time
            // HysteresisPercent changes.
            this.disposables.Add(hysteresisInput.Localize(
                () => hysteresisInput.DisplayText,
                this.viewModel,
                new Expression<Func<object>>[] { () => this.viewModel.HysteresisPercent },
                ValueConverters.FormatEngineeringNumber));

            // The input is not added to the section directly; it is handed to ScrollButtons, which
            // is added in its place.
            var buttons = new ScrollButtons(hysteresisInput, true) { TranslatesAutoresizingMaskIntoConstraints = false, };
            buttons.CornerRadius = (nfloat)IndicatorStyle.DefaultSpacing;
            buttons.ButtonWidth = 16;
            buttons.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;
            buttons.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            // The left button runs DecreaseHysteresis and the right one IncreaseHysteresis; the
            // returned bindings are cast to IDisposable so the composite can release them.
            this.disposables.Add((IDisposable)CommandBindingExtensions.BindCommand<ThemeSettingsItem>(buttons.LeftButton, this.viewModel.DecreaseHysteresis));
            this.disposables.Add((IDisposable)CommandBindingExtensions.BindCommand<ThemeSettingsItem>(buttons.RightButton, this.viewModel.IncreaseHysteresis));

            control.AddSubview(label);
            control.AddSubview(buttons);
            // The buttons' right edge meets the section's horizontal center, so in a section 240
            // points wide the input and buttons span 120 points.
            var constraints = new[] {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, control, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, control, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, control, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(buttons, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(buttons, NSLayoutAttribute.Left, NSLayoutRelation.Equal, control, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(buttons, NSLayoutAttribute.Right, NSLayoutRelation.Equal, control, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(buttons, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, control, NSLayoutAttribute.Bottom, 1, 0),
            };
            control.AddConstraints(constraints);

            return control;
        }

        /// <summary>
        /// Ignores its argument and reads IsMeasurementWindowOptionVisible itself, so every caller
        /// gets the same result: the window section is hidden exactly when that flag is false.
        /// </summary>
        private void ShowSelectChannelRulesView2(bool useSelectChannelsView)
        {
            this.win.Hidden = !this.viewModel.IsMeasurementWindowOptionVisible;
        }
        /// <summary>
        /// Releases everything in the composite only on explicit disposal, before the base class
        /// releases its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.disposables.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Read-only label style shared by every section: no border, bezel or background, a single
        /// line, left-aligned and themed text; callers change the font or alignment where needed,
        /// as the heading does.
        /// </summary>
        private ThemedTextField2 NewTextField() => new ThemedTextField2
        {
            Enabled = true,
            Editable = false,
            Bezeled = false,
            DrawsBackground = false,
            Bordered = false,
            Alignment = NSTextAlignment.Left,
            UsesSingleLineMode = true,

            TextTheme = ThemeArgs.ControlText,
            TranslatesAutoresizingMaskIntoConstraints = false,
            Font = AppFonts.SystemFont,
        };
        /// <summary>
        /// Each of these adapters matches the parameter type its subscription expects and discards
        /// the value, routing all three through the same visibility check.
        /// </summary>
        private void ScopeController(string value) => this.ShowSelectChannelRulesView2(this.viewModel.IsMeasurementWindowOptionVisible);
        private void RulerController(bool value) => this.ShowSelectChannelRulesView2(this.viewModel.IsMeasurementWindowOptionVisible);
        private void ShowSelectChannelRulesView(bool obj) => this.ShowSelectChannelRulesView2(this.viewModel.IsMeasurementWindowOptionVisible);
    }
}
