/*
 * Shows one measurement as a clickable lozenge that can take three layouts (Minimum, Summary,
 * Basic). The constructor builds every label and background view once, then subscribes to the view
 * model's properties and calls Invalidate last, once every handler is attached. Value, statistic,
 * name and color changes are marshalled to the main thread and written into the labels. A style
 * change removes the layout constraints held by the background button and rebuilds them for the
 * new style, then resizes the outer container. Clicking the transparent background opens an
 * edit-settings popup, and the container's right button is bound to the view model's delete
 * command.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using AppKit;
using CoreGraphics;
using Velbebex.Common.Types.Drawing;
using Velbebex.Measurements.Helpers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.PopupService;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Measurements;

// ReSharper disable once CheckNamespace
namespace SerialDecodingViews
{
    /// <summary>
    /// The stack view itself holds only _container, which is pinned to its edges, so the lozenge's
    /// size comes from _widthConstraint and _heightConstraint on the container. All other views
    /// live inside _background.
    /// </summary>
    public class MeasurementLozengeView : NSStackView
    {
        /// <summary>
        /// Resolved once from the IoC container when the type is first used and shared by every
        /// lozenge. It posts label updates to the main thread.
        /// </summary>
        static readonly Velbebex.MVVM.Interfaces.ISynchronizer _synchronizer = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Velbebex.MVVM.Interfaces.ISynchronizer>();
        /// <summary>
        /// Shared localizer. onMeasurementNameChanged uses it to look up the title text under a key
        /// built from the measurement name.
        /// </summary>
        static readonly Localizer _localizer = VelbebexIoC.Default.Resolve<Localizer>();

        private MeasurementLozengeViewModel _viewModel;
        /// <summary>
        /// Wraps _background and supplies the right-hand delete button. setupViews pins it to this
        /// view's edges, so resizing it resizes the lozenge.
        /// </summary>
        private StepperView _container;
        /// <summary>
        /// Transparent button under every label. Its Activated event opens the edit-settings popup,
        /// and it owns all the layout constraints that applyLozengeStyle removes and rebuilds.
        /// </summary>
        private NSButton _background;
        private ThemedTextField3 _largeValueLabel;
        private EllipsizedLabel _largeChannelLabel;
        private EllipsizedLabel _titleLabel;
        private NSView _largeChannelBackground;
        private NSView _largeValueBackground;
        private NSView _titleBackground;
        /// <summary>
        /// Kept so its constant can follow the rendered text height of _largeChannelLabel whenever
        /// the channel name or style changes.
        /// </summary>
        private NSLayoutConstraint _largeChannelLabelHeightConstraint;
        /// <summary>
        /// Kept so onMeasurementNameChanged can match its constant to the rendered title height.
        /// </summary>
        private NSLayoutConstraint _titleLabelHeightConstraint;
        private EllipsizedLabel _channelLabel;
        /// <summary>
        /// Starts at 32 and is then set to _channelLabel.TextSize.Height whenever the channel text
        /// is written.
        /// </summary>
        private NSLayoutConstraint _channelLabelHeightConstraint;
        private ThemedTextField2 _nameLabel;
        private ThemedTextField3 _valueLabel;
        private NSImageView _iconImageView;
        private ThemedTextField2 _minimumLabel;
        private ThemedTextField2 _minimumValueLabel;
        private ThemedTextField2 _maximumLabel;
        private ThemedTextField2 _maximumValueLabel;
        private ThemedTextField2 _sdLabel;
        private ThemedTextField2 _sdValueLabel;
        private ThemedTextField2 _averageLabel;
        private ThemedTextField2 _averageValueLabel;
        private ThemedTextField2 _counterLabel;
        private ThemedTextField2 _counterValueLabel;
        private NSView _channelBackground;
        private NSView _nameBackground;
        private NSView _maximumValueBackground;
        private NSView _iconBackground;
        /// <summary>
        /// Width of _container. It starts at the Summary width, and applyLozengeStyle sets it to
        /// the same values GetBorderWidth returns for each style.
        /// </summary>
        private NSLayoutConstraint _widthConstraint;
        /// <summary>
        /// Height of _container. It starts at the Summary height, and applyLozengeStyle sets it to
        /// the same values GetBorderHeight returns for each style.
        /// </summary>
        private NSLayoutConstraint _heightConstraint;
        /// <summary>
        /// Shows the edit-settings view when the background is clicked. It asks for content through
        /// EditSettingsViewModelView_ContentRequested.
        /// </summary>
        private MacPopupWindowManager _popupHost;
        /// <summary>
        /// Created once in setupEditSettingsPopup and handed to the popup on every request. It is
        /// also in _disposables, so it is disposed with this view.
        /// </summary>
        private NSView _editSettingsViewModelView;

        private Subject<string> _editSettingsSubject = new Subject<string>();
        /// <summary>
        /// Collects command bindings, localization hooks, property subscriptions and the
        /// edit-settings view. Dispose(true) releases all of them together.
        /// </summary>
        private CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// The order matters: views must exist before wireUpEventHandlers binds to them. Invalidate
        /// runs last, so anything it triggers reaches handlers that are already attached.
        /// </summary>
        public MeasurementLozengeView(MeasurementLozengeViewModel viewModel)
        {
            _viewModel = viewModel;

            setupViews();
            wireUpEventHandlers();
            _viewModel.Invalidate();
        }

        /// <summary>
        /// A null argument gives false without calling Equals. Otherwise the comparison is done by
        /// the other view model's Equals against the one this view holds.
        /// </summary>
        public bool IsSameViewModel(MeasurementLozengeViewModel other)
        {
            return other != null ? other.Equals(_viewModel) : false;
        }

        /// <summary>
        /// Reports a fixed size per style, read from the constant table. Minimum and Summary share
        /// a width and differ in height, while Basic has its own width and height.
        /// </summary>
        public override CGSize IntrinsicContentSize
        {
            get
            {
                if (_viewModel?.LozengeStyle == ValueLozengeStyle.Minimum) return new CGSize(ConstantTable.c(62), ConstantTable.c(63));
                if (_viewModel?.LozengeStyle == ValueLozengeStyle.Summary) return new CGSize(ConstantTable.c(62), ConstantTable.c(64));
                if (_viewModel?.LozengeStyle == ValueLozengeStyle.Basic) return new CGSize(ConstantTable.c(65), ConstantTable.c(2));

                // Reached for any style other than the three handled above. It is also reached
                // when _viewModel is null, because each ?. comparison is then false.
                throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Width in the same units as _widthConstraint. Minimum and Summary share one value and
        /// Basic has another, matching what applyLozengeStyle assigns. Keep both places in step if
        /// either changes. Any other style throws.
        /// </summary>
        public static int GetBorderWidth(ValueLozengeStyle style)
        {
            if (style == ValueLozengeStyle.Minimum || style == ValueLozengeStyle.Summary)
            {
                return ConstantTable.a(161);
            }
            if (style == ValueLozengeStyle.Basic)
            {
                return ConstantTable.a(162);
            }
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Height for each style, matching the values applyLozengeStyle puts into
        /// _heightConstraint: one value each for Minimum, Summary and Basic. Any other style
        /// throws.
        /// </summary>
        public static int GetBorderHeight(ValueLozengeStyle style)
        {
            if (style == ValueLozengeStyle.Minimum)
            {
                return ConstantTable.a(43);
            }
            if (style == ValueLozengeStyle.Summary)
            {
                return ConstantTable.a(97);
            }
            if (style == ValueLozengeStyle.Basic)
            {
                return ConstantTable.a(91);
            }
            throw new ArgumentOutOfRangeException();
        }

        /// <summary>
        /// Builds every view used by all three styles up front. applyLozengeStyle only rearranges
        /// constraints and never creates views, so no layout has to rebuild the view tree.
        /// </summary>
        private void setupViews()
        {
            _disposables = new CompositeDisposable();

            // The same table entry is used as the default TextTheme in createLabel, so passing
            // this theme keeps those labels on the same theme.
            ThemeArgs theme = (ThemeArgs)ConstantTable.a(73);
            TranslatesAutoresizingMaskIntoConstraints = false;

            _largeValueLabel = new ThemedTextField3
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Right,
                UsesSingleLineMode = true,
                Font = AppFonts.MeasurementsLargeFont,
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            // Fixed height for the large value label. In Basic its container is also pinned to the
            // top and bottom of _background.
            _largeValueLabel.AddConstraint(NSLayoutConstraint.Create(_largeValueLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ConstantTable.a(163)));

            // Left-aligned, single-line and truncated in the middle, so long channel names keep
            // their start and end. Its height is tracked through
            // _largeChannelLabelHeightConstraint.
            _largeChannelLabel = new EllipsizedLabel(AppFonts.MeasurementsLargeFont, (float)Velbebex.Services.Definitions.Fonts.MeasurementsLargeMinSize)
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                UsesSingleLineMode = true,
                TranslatesAutoresizingMaskIntoConstraints = false,
                MaxWidth = ConstantTable.a(164),
                TruncateEnabled = true,
                LineBreakMode = NSLineBreakMode.TruncatingMiddle
            };
            _largeChannelLabelHeightConstraint = NSLayoutConstraint.Create(_largeChannelLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ConstantTable.a(97));
            _largeChannelLabel.AddConstraint(_largeChannelLabelHeightConstraint);

            // Shows the localized measurement name in the Basic layout. onMeasurementNameChanged
            // writes its text and resizes its height constraint.
            _titleLabel = new EllipsizedLabel(AppFonts.MeasurementsLargeFont, ConstantTable.c(7))
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                UsesSingleLineMode = true,
                TranslatesAutoresizingMaskIntoConstraints = false,
                TextColor = ThemeColorExtensions.ToNSColor(theme),
                MaxWidth = ConstantTable.a(164),
                TruncateEnabled = true,
                LineBreakMode = NSLineBreakMode.TruncatingMiddle
            };
            _titleLabelHeightConstraint = NSLayoutConstraint.Create(_titleLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ConstantTable.a(97));
            _titleLabel.AddConstraint(_titleLabelHeightConstraint);

            // Channel label for Minimum and Summary. Its MaxWidth is overwritten per style by
            // getChannelLabelMaxWidth before text is set.
            _channelLabel = new EllipsizedLabel(AppFonts.SystemFontLarge, ConstantTable.c(14))
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                UsesSingleLineMode = true,
                Font = AppFonts.SystemFontLarge,
                TranslatesAutoresizingMaskIntoConstraints = false,
                TruncateEnabled = true,
                LineBreakMode = NSLineBreakMode.TruncatingMiddle,
                MaxWidth = ConstantTable.a(164)
            };
            _channelLabelHeightConstraint = NSLayoutConstraint.Create(_channelLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 32);
            _channelLabel.AddConstraint(_channelLabelHeightConstraint);

            // Value label for Minimum and Summary. applyLozengeStyle hides it in Basic, where
            // _largeValueLabel shows the same text.
            _valueLabel = new ThemedTextField3
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                UsesSingleLineMode = true,
                Font = AppFonts.SystemFontLarge,
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            _valueLabel.AddConstraint(NSLayoutConstraint.Create(_valueLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 32));

            // Multi-line and centered, so a long localized measurement name can wrap inside its
            // background.
            _nameLabel = createLabel();
            _nameLabel.Alignment = NSTextAlignment.Center;
            _nameLabel.UsesSingleLineMode = false;
            _nameLabel.TextTheme = theme;

            // The statistic captions and values are created here but are only given non-zero
            // heights by the Summary layout.
            _minimumLabel = createLabel(AppFonts.SystemFontExtraSmall, theme);
            _minimumValueLabel = createLabel(AppFonts.SystemFontExtraSmall, theme);
            _maximumLabel = createLabel(AppFonts.SystemFontExtraSmall, theme);
            _maximumValueLabel = createLabel(AppFonts.SystemFontExtraSmall, theme);
            _averageLabel = createLabel();
            _averageValueLabel = createLabel();
            _sdLabel = createLabel();
            _sdValueLabel = createLabel();
            _counterLabel = createLabel();
            _counterValueLabel = createLabel();

            _iconImageView = new NSImageView
            {
                ImageScaling = NSImageScale.ProportionallyUpOrDown,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            // Transparent button, so it adds no visible chrome but still receives clicks for the
            // popup.
            _background = new NSButton
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Transparent = true
            };

            // Each label or icon that needs explicit placement is wrapped in a
            // ConstrainedContainerView. The layout constraints target these wrappers rather than
            // the labels, except for _valueLabel and the statistic labels.
            _largeChannelBackground = new ConstrainedContainerView(_largeChannelLabel) { TranslatesAutoresizingMaskIntoConstraints = false };
            _largeValueBackground = new ConstrainedContainerView(_largeValueLabel) { TranslatesAutoresizingMaskIntoConstraints = false };
            _titleBackground = new ConstrainedContainerView(_titleLabel) { TranslatesAutoresizingMaskIntoConstraints = false };
            _channelBackground = new ConstrainedContainerView(_channelLabel) { TranslatesAutoresizingMaskIntoConstraints = false };
            _nameBackground = new ConstrainedContainerView(_nameLabel) { TranslatesAutoresizingMaskIntoConstraints = false };
            _maximumValueBackground = new ConstrainedContainerView(_maximumValueLabel) { TranslatesAutoresizingMaskIntoConstraints = false };
            _iconBackground = new ConstrainedContainerView(_iconImageView) { TranslatesAutoresizingMaskIntoConstraints = false };

            // Every element is added to _background, whatever the current style. Each style
            // positions only the ones it uses, and the statistic labels are collapsed to zero
            // height outside Summary.
            _background.AddSubview(_minimumLabel);
            _background.AddSubview(_minimumValueLabel);
            _background.AddSubview(_maximumLabel);
            _background.AddSubview(_maximumValueLabel);
            _background.AddSubview(_averageLabel);
            _background.AddSubview(_averageValueLabel);
            _background.AddSubview(_sdLabel);
            _background.AddSubview(_sdValueLabel);
            _background.AddSubview(_counterLabel);
            _background.AddSubview(_counterValueLabel);
            _background.AddSubview(_channelBackground);
            _background.AddSubview(_nameBackground);
            _background.AddSubview(_valueLabel);
            _background.AddSubview(_largeChannelBackground);
            _background.AddSubview(_largeValueBackground);
            _background.AddSubview(_titleBackground);
            _background.AddSubview(_iconBackground);

            // The container wraps _background and supplies the delete button. That button is
            // configured through RightButton below and bound to DeleteCommand in
            // wireUpEventHandlers.
            _container = new StepperView(_background, true, false, false, false)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                ButtonWidth = 25,
                StepsOnScrollWheel = false
            };
            // Turns the container's right button into an icon-only delete button.
            // wireUpEventHandlers binds it to DeleteCommand.
            _container.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
            _container.RightButton.Title = string.Empty;
            _container.RightButton.ImageSize = new CGSize(ConstantTable.c(8), ConstantTable.c(19));
            _container.RightButton.IconHighlighted = false;
            _container.RightButton.IconName = "IconsImages.Measurements_Delete_alpha_48x64";

            // Starts at the Summary size. The first applyLozengeStyle call replaces these
            // constants with the values for the actual style.
            _widthConstraint = NSLayoutConstraint.Create(_container, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(161));
            _heightConstraint = NSLayoutConstraint.Create(_container, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ConstantTable.a(97));
            AddConstraints(new[] { _widthConstraint, _heightConstraint });

            AddSubview(_container);
            // The container fills this view, so the width and height constraints above decide the
            // lozenge's size.
            ViewLayoutHelpers.PinToEdges(_container, this);

            // Must run after _background exists, because it subscribes to _background.Activated.
            setupEditSettingsPopup();
        }

        /// <summary>
        /// The constraint is added to owner, the common ancestor, not to view itself.
        /// applyLozengeStyle's removal of _background.Constraints therefore drops it on the next
        /// style change.
        /// </summary>
        private void addHeightConstraint(NSView view, NSButton owner, int height)
        {
            owner.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, height));
        }

        /// <summary>
        /// Creates the edit-settings view through the view locator, using the view model's
        /// EditSettingsViewModel type and passing that view model as the only argument. The view is
        /// then stored for reuse. If the located object is not an NSView, the cast gives null and
        /// the popup receives null content.
        /// </summary>
        private void setupEditSettingsPopup()
        {
            IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
            _editSettingsViewModelView = viewLocator.CreateView(_viewModel.EditSettingsViewModel.GetType(), new object[] { _viewModel.EditSettingsViewModel }) as NSView;
            _disposables.Add(_editSettingsViewModelView);

            // Both popup positions are anchored to this lozenge. The popup manager is given two
            // candidate placements, each with its own parent and child relation.
            var parent = new PopupParentAnchor(this);

            _popupHost = new MacPopupWindowManager(new MacPopupSettings
            {
                Positions = new List<IPopupPosition>
                {
                    new PopupPosition(parent, 0)
                    {
                        ParentRelation = (PopupRelation)4,
                        ChildRelation = (PopupRelation)8,
                        Offset = 0
                    },
                    new PopupPosition(parent, 0)
                    {
                        ParentRelation = (PopupRelation)3,
                        ChildRelation = (PopupRelation)3,
                        Offset = 0
                    }
                },
                CanMaximize = false,
                CanPopOut = false,
                UseParentWidth = false,
                OffsetFromParent = 8,
                TitleIsResourceId = false
            }, EditSettingsViewModelView_ContentRequested);

            // Clicking anywhere on the transparent background toggles or opens the popup through
            // OnParentClick.
            _background.Activated += _editButton_Activated;
        }

        /// <summary>
        /// Minimum uses the same table value that applyLozengeStyle gives _channelBackground as its
        /// width. Summary and Basic both get the other value.
        /// </summary>
        private int getChannelLabelMaxWidth(ValueLozengeStyle style)
        {
            return (style == ValueLozengeStyle.Minimum) ? ConstantTable.a(43) : ConstantTable.a(165);
        }

        /// <summary>
        /// Every binding and subscription is added to _disposables so Dispose removes them all. The
        /// icon and name-label keys are built from MeasurementName once, here, so a later name
        /// change does not re-key them.
        /// </summary>
        private void wireUpEventHandlers()
        {
            _disposables.Add(CommandBindingExtensions.BindCommand(_container.RightButton, _viewModel.DeleteCommand));

            // The icon resource key is the measurement name placed between a fixed prefix and a
            // size suffix. It is evaluated once, at wiring time.
            _disposables.Add(CocoaLocalisationExtensions.Localize(_iconImageView, "IconsImages.Measurements_" + _viewModel.MeasurementName + "_alpha_216x136"));
            _disposables.Add(CocoaLocalisationExtensions.Localize(_minimumLabel, "Measurements.Min"));
            _disposables.Add(CocoaLocalisationExtensions.Localize(_maximumLabel, "Measurements.Max"));
            _disposables.Add(CocoaLocalisationExtensions.Localize(_averageLabel, "Measurements.Average"));
            _disposables.Add(CocoaLocalisationExtensions.Localize(_sdLabel, "Measurements.sd"));
            _disposables.Add(CocoaLocalisationExtensions.Localize(_counterLabel, "Measurements.CaptureCounter"));
            // This overload also receives a getter for the label's current text. Its key is
            // likewise fixed from MeasurementName at wiring time.
            _disposables.Add(CocoaLocalisationExtensions.Localize(_nameLabel, () => _nameLabel.StringValue, "Measurements." + _viewModel.MeasurementName));

            // Each AttachMethodUp links one view model property to its handler. The handlers run
            // on whatever thread raises the change, which is why each of them posts to the main
            // thread.
            _disposables.Add(ViewModelBaseExtensions.AttachMethodUp(_viewModel, () => _viewModel.MeasurementName, onMeasurementNameChanged));
            _disposables.Add(ViewModelBaseExtensions.AttachMethodUp(_viewModel, () => _viewModel.ChannelAndRulerViewName, onChannelAndRulerViewNameChanged));
            _disposables.Add(ViewModelBaseExtensions.AttachMethodUp(_viewModel, () => _viewModel.Value, onValueChanged));
            _disposables.Add(ViewModelBaseExtensions.AttachMethodUp(_viewModel, () => _viewModel.MinimumValue, onMinimumValueChanged));
            _disposables.Add(ViewModelBaseExtensions.AttachMethodUp(_viewModel, () => _viewModel.MaximumValue, onMaximumValueChanged));
            _disposables.Add(ViewModelBaseExtensions.AttachMethodUp(_viewModel, () => _viewModel.AverageValue, onAverageValueChanged));
            _disposables.Add(ViewModelBaseExtensions.AttachMethodUp(_viewModel, () => _viewModel.StandardDeviationValue, onStandardDeviationValueChanged));
            _disposables.Add(ViewModelBaseExtensions.AttachMethodUp(_viewModel, () => _viewModel.CountValue, onCountValueChanged));
            _disposables.Add(ViewModelBaseExtensions.AttachMethodUp(_viewModel, () => _viewModel.Color, onColorChanged));
            _disposables.Add(ViewModelBaseExtensions.AttachMethodUp(_viewModel, () => _viewModel.LozengeStyle, onLozengeStyleChanged));

            // Called after all subscriptions have been added to _disposables.
            _viewModel.ShouldDispose(this);
        }

        /// <summary>
        /// Re-lays out _background for one style. It hides the value label for Basic and refreshes
        /// the channel label, then removes the constraints held by _background and the ten
        /// statistic labels. Finally it adds the new style's constraints and container size. A
        /// style that matches none of the three branches leaves the cleared constraints with
        /// nothing added.
        /// </summary>
        private void applyLozengeStyle(ValueLozengeStyle valueLozengeStyle)
        {
            _valueLabel.Hidden = valueLozengeStyle == ValueLozengeStyle.Basic;

            // Reads the view model's current style rather than the parameter. The parameter
            // decides which layout branch below runs.
            _channelLabel.MaxWidth = getChannelLabelMaxWidth(_viewModel.LozengeStyle);
            _channelLabel.StringValue = _viewModel.ChannelAndRulerViewName;
            // The height is only written when it differs, which avoids needless layout work when
            // the rendered text height is unchanged.
            if (_channelLabelHeightConstraint.Constant != _channelLabel.TextSize.Height)
            {
                _channelLabelHeightConstraint.Constant = _channelLabel.TextSize.Height;
            }

            // Removing everything _background owns clears the previous style's positions and
            // heights, including those added through addHeightConstraint and setLabelHeight.
            // Without this, the old and new constraints would conflict. The statistic labels' own
            // constraints are cleared too.
            _background.RemoveConstraints(_background.Constraints);
            _minimumLabel.RemoveConstraints(_minimumLabel.Constraints);
            _minimumValueLabel.RemoveConstraints(_minimumValueLabel.Constraints);
            _maximumLabel.RemoveConstraints(_maximumLabel.Constraints);
            _maximumValueLabel.RemoveConstraints(_maximumValueLabel.Constraints);
            _averageLabel.RemoveConstraints(_averageLabel.Constraints);
            _averageValueLabel.RemoveConstraints(_averageValueLabel.Constraints);
            _sdLabel.RemoveConstraints(_sdLabel.Constraints);
            _sdValueLabel.RemoveConstraints(_sdValueLabel.Constraints);
            _counterLabel.RemoveConstraints(_counterLabel.Constraints);
            _counterValueLabel.RemoveConstraints(_counterValueLabel.Constraints);

            // Minimum layout: channel on the left at a fixed table width, then the name, then the
            // right-aligned value 15 points in from the right edge. All three are 32 tall, and
            // every statistic label is collapsed to zero height.
            if (valueLozengeStyle == ValueLozengeStyle.Minimum)
            {
                _nameLabel.Font = AppFonts.SystemFontLarge;
                _valueLabel.Alignment = NSTextAlignment.Right;
                _nameLabel.Alignment = NSTextAlignment.Center;
                _nameLabel.UsesSingleLineMode = false;
                // Runs after the removal above, so these zero heights are the only height
                // constraints on the statistic labels.
                setStatisticLabelHeights(0);

                _background.AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(_channelBackground, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Top, 1, 4),
                    NSLayoutConstraint.Create(_channelBackground, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Left, 1, 10),
                    NSLayoutConstraint.Create(_channelBackground, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(43)),
                    NSLayoutConstraint.Create(_channelBackground, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Bottom, 1, 4),
                    NSLayoutConstraint.Create(_nameBackground, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Top, 1, 3),
                    NSLayoutConstraint.Create(_nameBackground, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _channelBackground, NSLayoutAttribute.Right, 1, 4),
                    NSLayoutConstraint.Create(_nameBackground, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Bottom, 1, 4),
                    NSLayoutConstraint.Create(_valueLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Top, 1, 3),
                    NSLayoutConstraint.Create(_valueLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Right, 1, -15),
                    NSLayoutConstraint.Create(_valueLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(105)),
                    NSLayoutConstraint.Create(_valueLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Bottom, 1, 4)
                });

                addHeightConstraint(_channelBackground, _background, 32);
                addHeightConstraint(_nameBackground, _background, 32);
                addHeightConstraint(_valueLabel, _background, 32);

                _widthConstraint.Constant = ConstantTable.a(161);
                _heightConstraint.Constant = ConstantTable.a(43);
            }

            // Summary layout: icon at the top left with the name below it, channel to the right of
            // the icon, and the value below the channel. A five-row statistic column is placed
            // relative to the right edge of _background.
            if (valueLozengeStyle == ValueLozengeStyle.Summary)
            {
                _nameLabel.Font = AppFonts.SystemFontExtraSmall;
                _valueLabel.Alignment = NSTextAlignment.Left;
                _nameLabel.Alignment = NSTextAlignment.Center;
                _nameLabel.UsesSingleLineMode = false;
                // Each statistic row is 14 tall and the rows are stacked with zero gap. Starting 6
                // below the top, the rows begin at 6, 20, 34, 48 and 62.
                setStatisticLabelHeights(14);

                // The caption column shares _minimumLabel's left edge. The value column uses a
                // separate offset from the right edge, so captions and values line up in two
                // columns.
                _background.AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(_iconBackground, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Top, 1, 1),
                    NSLayoutConstraint.Create(_iconBackground, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Left, 1, 8),
                    NSLayoutConstraint.Create(_iconBackground, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(73)),
                    NSLayoutConstraint.Create(_iconBackground, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 32),
                    NSLayoutConstraint.Create(_nameBackground, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _iconBackground, NSLayoutAttribute.Bottom, 1, 0),
                    NSLayoutConstraint.Create(_nameBackground, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Left, 1, 4),
                    NSLayoutConstraint.Create(_nameBackground, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(73)),
                    NSLayoutConstraint.Create(_nameBackground, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Bottom, 1, 4),
                    NSLayoutConstraint.Create(_channelBackground, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Top, 1, 8),
                    NSLayoutConstraint.Create(_channelBackground, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _iconBackground, NSLayoutAttribute.Right, 1, 4),
                    NSLayoutConstraint.Create(_channelBackground, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(9)),
                    NSLayoutConstraint.Create(_valueLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _channelBackground, NSLayoutAttribute.Bottom, 1, 4),
                    NSLayoutConstraint.Create(_valueLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _nameBackground, NSLayoutAttribute.Right, 1, 4),
                    NSLayoutConstraint.Create(_valueLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(9)),
                    NSLayoutConstraint.Create(_minimumLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Top, 1, 6),
                    NSLayoutConstraint.Create(_minimumLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Right, 1, ConstantTable.a(166)),
                    NSLayoutConstraint.Create(_minimumValueLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Top, 1, 6),
                    NSLayoutConstraint.Create(_minimumValueLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Right, 1, ConstantTable.a(167)),
                    NSLayoutConstraint.Create(_maximumLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _minimumLabel, NSLayoutAttribute.Bottom, 1, 0),
                    NSLayoutConstraint.Create(_maximumLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _minimumLabel, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(_maximumValueLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _minimumValueLabel, NSLayoutAttribute.Bottom, 1, 0),
                    NSLayoutConstraint.Create(_maximumValueLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Right, 1, ConstantTable.a(167)),
                    NSLayoutConstraint.Create(_averageLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _maximumLabel, NSLayoutAttribute.Bottom, 1, 0),
                    NSLayoutConstraint.Create(_averageLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _minimumLabel, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(_averageValueLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _maximumValueLabel, NSLayoutAttribute.Bottom, 1, 0),
                    NSLayoutConstraint.Create(_averageValueLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Right, 1, ConstantTable.a(167)),
                    NSLayoutConstraint.Create(_sdLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _averageLabel, NSLayoutAttribute.Bottom, 1, 0),
                    NSLayoutConstraint.Create(_sdLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _minimumLabel, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(_sdValueLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _averageValueLabel, NSLayoutAttribute.Bottom, 1, 0),
                    NSLayoutConstraint.Create(_sdValueLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Right, 1, ConstantTable.a(167)),
                    NSLayoutConstraint.Create(_sdValueLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(53)),
                    NSLayoutConstraint.Create(_counterLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _sdLabel, NSLayoutAttribute.Bottom, 1, 0),
                    NSLayoutConstraint.Create(_counterLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _minimumLabel, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(_counterValueLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _sdValueLabel, NSLayoutAttribute.Bottom, 1, 0),
                    NSLayoutConstraint.Create(_counterValueLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Right, 1, ConstantTable.a(167)),
                    NSLayoutConstraint.Create(_counterValueLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(53))
                });

                // Only the channel and value get explicit 32 heights here. The name is bounded by
                // the icon above and the bottom of _background.
                addHeightConstraint(_channelBackground, _background, 32);
                addHeightConstraint(_valueLabel, _background, 32);

                _widthConstraint.Constant = ConstantTable.a(161);
                _heightConstraint.Constant = ConstantTable.a(97);
            }

            // Basic layout: the large channel name with the title below it on the left, and the
            // large value filling the space to its right down to 15 points from the right edge.
            // The small labels are not positioned here.
            if (valueLozengeStyle == ValueLozengeStyle.Basic)
            {
                // Basic shows the channel through _largeChannelLabel, so its text and tracked
                // height are refreshed before the layout is applied.
                _largeChannelLabel.StringValue = _viewModel.ChannelAndRulerViewName;
                if (_largeChannelLabelHeightConstraint.Constant != _largeChannelLabel.TextSize.Height)
                {
                    _largeChannelLabelHeightConstraint.Constant = _largeChannelLabel.TextSize.Height;
                }

                setStatisticLabelHeights(0);

                _background.AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(_largeChannelBackground, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Top, 1, -12),
                    NSLayoutConstraint.Create(_largeChannelBackground, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Left, 1, 10),
                    NSLayoutConstraint.Create(_largeChannelBackground, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(143)),
                    NSLayoutConstraint.Create(_largeChannelBackground, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, ConstantTable.a(105)),
                    NSLayoutConstraint.Create(_titleBackground, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _largeChannelBackground, NSLayoutAttribute.Bottom, 1, 0),
                    NSLayoutConstraint.Create(_titleBackground, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Left, 1, 10),
                    NSLayoutConstraint.Create(_titleBackground, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 8),
                    NSLayoutConstraint.Create(_titleBackground, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(143)),
                    NSLayoutConstraint.Create(_titleLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, _titleBackground, NSLayoutAttribute.Width, 1, 0),
                    NSLayoutConstraint.Create(_largeValueBackground, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Top, 1, 0),
                    NSLayoutConstraint.Create(_largeValueBackground, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Bottom, 1, 0),
                    NSLayoutConstraint.Create(_largeValueBackground, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _background, NSLayoutAttribute.Right, 1, -15),
                    NSLayoutConstraint.Create(_largeValueBackground, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _largeChannelBackground, NSLayoutAttribute.Right, 1, 0)
                });

                _widthConstraint.Constant = ConstantTable.a(162);
                _heightConstraint.Constant = ConstantTable.a(91);
            }
        }

        /// <summary>
        /// Adds one height constraint per statistic label to _background. This must follow the
        /// constraint removal in applyLozengeStyle, or the new heights would clash with those of
        /// the previous style.
        /// </summary>
        private void setStatisticLabelHeights(int height)
        {
            setLabelHeight(_minimumLabel, _background, height);
            setLabelHeight(_minimumValueLabel, _background, height);
            setLabelHeight(_maximumLabel, _background, height);
            setLabelHeight(_maximumValueLabel, _background, height);
            setLabelHeight(_averageLabel, _background, height);
            setLabelHeight(_averageValueLabel, _background, height);
            setLabelHeight(_sdLabel, _background, height);
            setLabelHeight(_sdValueLabel, _background, height);
            setLabelHeight(_counterLabel, _background, height);
            setLabelHeight(_counterValueLabel, _background, height);
        }

        /// <summary>
        /// Same as addHeightConstraint: the constraint is held by owner, so clearing owner's
        /// constraints removes it.
        /// </summary>
        private void setLabelHeight(NSView view, NSButton owner, int height)
        {
            owner.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, height));
        }

        /// <summary>
        /// Builds a default label and then overrides its font and theme with the given values.
        /// </summary>
        private ThemedTextField2 createLabel(NSFont font, ThemeArgs theme)
        {
            ThemedTextField2 label = createLabel();
            label.Font = font;
            label.TextTheme = theme;
            return label;
        }

        /// <summary>
        /// Default statistic label: non-editable, borderless, single-line, left-aligned,
        /// extra-small font, with the theme taken from the same table entry setupViews uses.
        /// </summary>
        private ThemedTextField2 createLabel()
        {
            return new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                UsesSingleLineMode = true,
                TextTheme = (ThemeArgs)ConstantTable.a(73),
                Font = AppFonts.SystemFontExtraSmall,
                TranslatesAutoresizingMaskIntoConstraints = false
            };
        }

        /// <summary>
        /// Disposing _disposables removes the property subscriptions, command binding and
        /// localization hooks, and disposes the edit-settings view, before the native view is torn
        /// down.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Called by the popup manager whenever it needs content. It always returns the single view
        /// created in setupEditSettingsPopup.
        /// </summary>
        private object EditSettingsViewModelView_ContentRequested()
        {
            return _editSettingsViewModelView;
        }

        /// <summary>
        /// Raised by clicks on the transparent background button.
        /// </summary>
        private void _editButton_Activated(object sender, EventArgs e)
        {
            _popupHost.OnParentClick();
        }

        /// <summary>
        /// AppKit views must only be touched on the main thread, so the update is posted through
        /// the synchronizer. The title is looked up as "Measurements." followed by the name.
        /// Constraints are refreshed only when the rendered height changes.
        /// </summary>
        private void onMeasurementNameChanged(string name)
        {
            _synchronizer.InvokeOnMainThread(() =>
            {
                string title = _localizer.GetString("Measurements." + name);
                _titleLabel.StringValue = title;
                if (_titleLabelHeightConstraint.Constant != _titleLabel.TextSize.Height)
                {
                    _titleLabelHeightConstraint.Constant = _titleLabel.TextSize.Height;
                    UpdateConstraints();
                }
            });
        }

        /// <summary>
        /// Updates both the small and the large channel label, whatever the current style. A later
        /// style change then shows the current name without another notification. Each label's
        /// height constraint follows its rendered text height.
        /// </summary>
        private void onChannelAndRulerViewNameChanged(string name)
        {
            _synchronizer.InvokeOnMainThread(() =>
            {
                // Uses the current style's maximum width before setting the text, so TextSize
                // reflects the width the label will actually get.
                _channelLabel.MaxWidth = getChannelLabelMaxWidth(_viewModel.LozengeStyle);
                _channelLabel.StringValue = name;
                if (_channelLabelHeightConstraint.Constant != _channelLabel.TextSize.Height)
                {
                    _channelLabelHeightConstraint.Constant = _channelLabel.TextSize.Height;
                    UpdateConstraints();
                }

                _largeChannelLabel.StringValue = name;
                if (_largeChannelLabelHeightConstraint.Constant != _largeChannelLabel.TextSize.Height)
                {
                    _largeChannelLabelHeightConstraint.Constant = _largeChannelLabel.TextSize.Height;
                    UpdateConstraints();
                }
            });
        }

        /// <summary>
        /// Writes both value labels, so whichever one the current style shows is already up to
        /// date.
        /// </summary>
        private void onValueChanged(string value)
        {
            _synchronizer.InvokeOnMainThread(() =>
            {
                _valueLabel.StringValue = value;
                _largeValueLabel.StringValue = value;
            });
        }

        private void onMinimumValueChanged(string value)
        {
            _synchronizer.InvokeOnMainThread(() =>
            {
                _minimumValueLabel.StringValue = value;
            });
        }

        private void onMaximumValueChanged(string value)
        {
            _synchronizer.InvokeOnMainThread(() =>
            {
                _maximumValueLabel.StringValue = value;
            });
        }

        private void onAverageValueChanged(string value)
        {
            _synchronizer.InvokeOnMainThread(() =>
            {
                _averageValueLabel.StringValue = value;
            });
        }

        private void onStandardDeviationValueChanged(string value)
        {
            _synchronizer.InvokeOnMainThread(() =>
            {
                _sdValueLabel.StringValue = value;
            });
        }

        /// <summary>
        /// int.ToString() uses the general format with no digit grouping, so a count of 1234 shows
        /// as 1234.
        /// </summary>
        private void onCountValueChanged(int count)
        {
            _synchronizer.InvokeOnMainThread(() =>
            {
                _counterValueLabel.StringValue = count.ToString();
            });
        }

        /// <summary>
        /// Reads _viewModel.Color at the time the update runs rather than the color that was passed
        /// in. The converted color is applied to both channel labels.
        /// </summary>
        private void onColorChanged(Color color)
        {
            _synchronizer.InvokeOnMainThread(() =>
            {
                NSColor nsColor = ValueConverters.ToNativeColor(_viewModel.Color);
                _channelLabel.TextColor = nsColor;
                _largeChannelLabel.TextColor = nsColor;
            });
        }

        /// <summary>
        /// Posts the re-layout to the main thread, because applyLozengeStyle changes AppKit
        /// constraints and label properties.
        /// </summary>
        private void onLozengeStyleChanged(ValueLozengeStyle style)
        {
            _synchronizer.InvokeOnMainThread(() =>
            {
                applyLozengeStyle(style);
            });
        }
    }
}
