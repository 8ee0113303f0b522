/*
 * Builds a compact trigger-summary toolbar: one borderless button showing a title, one or two
 * threshold values, a source name with a direction icon, and offset, type and mode lines, all
 * driven by a trigger toolbar view model. The constructor lays out every subview with Auto Layout
 * and then binds them, so the labels exist before any binding writes to them. Each property-change
 * handler posts its view updates to the main thread through the shared static synchronizer. One
 * CompositeDisposable owns the labels, the icon and every subscription, and Dispose releases it
 * after unhooking the click handler. Clicking the button runs ShowPanel, the base class's right
 * and left buttons run NextThreshold and PreviousThreshold, and the hover state is pushed into
 * IsPanelOpen.
 */
namespace SerialDecodingViews
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reactive.Disposables;
    using AppKit;
    using Velbebex.Common.Types.Drawing;
    using Velbebex.Common.Types.Engineering;
    using Velbebex.Helpers.Triggers;
    using Velbebex.Interfaces.Triggers;
    using Velbebex.MVVM.Base;
    using Velbebex.MVVM.Cocoa;
    using Velbebex.MVVM.Cocoa.Binding;
    using Velbebex.MVVM.Interfaces;
    using Velbebex.MVVM.IoC;
    using Velbebex.MVVM.Resources;
    using Velbebex.Services.Themes;
    using Velbebex.ViewModels.Toolbars;

    public class TriggerOptionsToolbar : ScrollButtons
    {
        /// <summary>
        /// Source of every displayed value and of the commands run by the button and the base
        /// class's right and left buttons; it is fixed for the toolbar's lifetime.
        /// </summary>
        private readonly TriggerOptionsToolbarViewModel viewModel;
        private NSButton button;
        private readonly int labelSpacing;
        private ThemedTextField2 titleLabel;
        private ThemedTextField2 modeLabel;
        private EllipsizedLabel threshold1Label;
        private EllipsizedLabel threshold2Label;
        private EllipsizedLabel sourceLabel;
        private NSTextField offsetLabel;
        private NSTextField typeLabel;
        private CachedIconImage directionImage;
        /// <summary>
        /// Constraint on threshold2Label built from a constant alone, with no second item. It is
        /// added to the toolbar while the model has no second threshold and removed while it has
        /// one. It is created once so that it can be found again in Constraints and removed.
        /// </summary>
        private NSLayoutConstraint threshold2HeightConstraint;
        /// <summary>
        /// Used only as the constant of the constraint placed on the toolbar itself at the end of
        /// BuildLayout.
        /// </summary>
        private readonly int toolbarWidth = ConstantTable.a(130);
        /// <summary>
        /// Shared inset used by the title, threshold, offset, type and mode label constraints. The
        /// direction icon's constraint uses it with an extra table amount subtracted.
        /// </summary>
        private readonly int padding = ConstantTable.a(10);
        /// <summary>
        /// Owns the created labels, the direction icon and every binding subscription, so that the
        /// single Dispose call in Dispose(bool) tears all of them down together.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        /// <summary>
        /// Resolved once per type from the container under a named instance key and shared by every
        /// toolbar instance. All handlers marshal their view changes to the main thread through it.
        /// </summary>
        private static readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
        /// <summary>
        /// Shared with the synchronizer's lifetime. Used by the threshold handlers to turn
        /// formatted engineering numbers into display strings.
        /// </summary>
        private static readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");

        /// <summary>
        /// BuildLayout must run before BindViewModel. The bindings and the handlers they call write
        /// to labels that BuildLayout creates, and those fields would still be null if the order
        /// were reversed.
        /// </summary>
        public TriggerOptionsToolbar(TriggerOptionsToolbarViewModel viewModel)
        {
            this.viewModel = viewModel;
            this.BuildLayout();
            this.BindViewModel();
        }

        /// <summary>
        /// Creates the subviews, puts them inside the button, and constrains them against the
        /// button and each other. It then hands the button to the base class through AddToContainer
        /// and fixes the toolbar's own size constraint. It also applies the current trigger-on
        /// state once, so the first display is right before any change notification arrives.
        /// </summary>
        private void BuildLayout()
        {
            ButtonWidth = ConstantTable.a(24);
            this.CornerRadius = (nfloat)IndicatorStyle.CornerRadius;
            TranslatesAutoresizingMaskIntoConstraints = ConstantTable.a(0) != 0;

            RightButton.BezelStyle = (NSBezelStyle)ConstantTable.a(1);
            LeftButton.BezelStyle = (NSBezelStyle)ConstantTable.a(1);

            this.button = new NSButton()
            {
                TranslatesAutoresizingMaskIntoConstraints = ConstantTable.a(0) != 0,
                Transparent = ConstantTable.a(3) != 0
            };

            // The icon starts from the model's current Direction. OnDirectionChanged swaps
            // IconName afterwards instead of creating a new image.
            this.directionImage = new CachedIconImage(TriggerLocalisations.ToTriggerToolbarDirectionImage(viewModel.Direction), ConstantTable.a(22), ConstantTable.a(14))
            {
                TranslatesAutoresizingMaskIntoConstraints = ConstantTable.a(0) != 0
            };

            // Built inline instead of through CreateLabel because its colour comes from the
            // model's Color rather than a theme, and it turns on truncation. Its colour is
            // refreshed by OnColorChanged, not by ApplyThemeColors.
            this.sourceLabel = new EllipsizedLabel(AppFonts.SystemFontExtraSmall, (float)AppFonts.SystemFontExtraSmall.PointSize)
            {
                Enabled = ConstantTable.a(3) != 0,
                Editable = ConstantTable.a(0) != 0,
                Bezeled = ConstantTable.a(0) != 0,
                Bordered = ConstantTable.a(0) != 0,
                DrawsBackground = ConstantTable.a(0) != 0,
                Alignment = (NSTextAlignment)ConstantTable.a(0),
                UsesSingleLineMode = ConstantTable.a(3) != 0,
                TextColor = ValueConverters.ToNativeColor(viewModel.Color),
                Font = AppFonts.SystemFontExtraSmall,
                TranslatesAutoresizingMaskIntoConstraints = ConstantTable.a(0) != 0,
                TruncateEnabled = ConstantTable.a(3) != 0,
                LineBreakMode = (NSLineBreakMode)ConstantTable.a(10)
            };
            // Starting limit only. OnSourceChanged recomputes it from the icon's and title's
            // frames whenever the source text changes.
            this.sourceLabel.MaxWidth = (nfloat)ConstantTable.c(36);
            this.disposables.Add(this.sourceLabel);

            this.titleLabel = CreateTextField(AppFonts.SystemFontMedium, this.disposables);
            this.titleLabel.TextTheme = (ThemeArgs)ConstantTable.a(131);
            // Both threshold labels use the same theme argument that ApplyThemeColors uses later.
            // If one changes, the other must change too, or a theme switch will recolour them
            // differently. Threshold1 starts in the large font, which matches
            // OnHasThreshold2Changed's choice when there is no second threshold.
            this.threshold1Label = CreateLabel(AppFonts.SystemFontLarge, (NSTextAlignment)ConstantTable.a(0), (ThemeArgs)ConstantTable.a(73), this.disposables);
            this.threshold2Label = CreateLabel(AppFonts.SystemFontMedium, (NSTextAlignment)ConstantTable.a(0), (ThemeArgs)ConstantTable.a(73), this.disposables);
            this.modeLabel = CreateTextField(AppFonts.SystemFontExtraSmall, this.disposables);
            this.offsetLabel = CreateTextField(AppFonts.SystemFontExtraSmall, this.disposables);
            this.typeLabel = CreateTextField(AppFonts.SystemFontExtraSmall, this.disposables);

            this.button.AddSubview(this.titleLabel);
            this.button.AddSubview(this.threshold1Label);
            this.button.AddSubview(this.threshold2Label);
            // Created here but not yet added. Whether it is applied depends on HasThreshold2,
            // which is checked after the button's own constraints are installed.
            this.threshold2HeightConstraint = NSLayoutConstraint.Create(this.threshold2Label, (NSLayoutAttribute)ConstantTable.a(4), (NSLayoutRelation)ConstantTable.a(0), (nfloat)ConstantTable.a(3), (nfloat)ConstantTable.a(0));
            this.button.AddSubview(this.modeLabel);
            this.button.AddSubview(this.sourceLabel);
            this.button.AddSubview(this.offsetLabel);
            this.button.AddSubview(this.typeLabel);
            this.disposables.Add(this.directionImage);
            this.button.AddSubview(this.directionImage);

            // The threshold labels are stacked, with threshold1Label placed relative to
            // threshold2Label, so collapsing threshold2Label through its constant constraint also
            // moves threshold1Label. The source label is placed between the icon and the title.
            // Offset, type and mode are chained, each one relative to the one before it, separated
            // by labelSpacing. Their size is limited by a less-than-or-equal relation to the
            // button.
            this.button.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(this.titleLabel, (NSLayoutAttribute)ConstantTable.a(8), (NSLayoutRelation)ConstantTable.a(0), this.button, (NSLayoutAttribute)ConstantTable.a(8), (nfloat)ConstantTable.a(3), (nfloat)ConstantTable.a(1)),
                NSLayoutConstraint.Create(this.titleLabel, (NSLayoutAttribute)ConstantTable.a(3), (NSLayoutRelation)ConstantTable.a(0), this.button, (NSLayoutAttribute)ConstantTable.a(3), (nfloat)ConstantTable.a(3), (nfloat)this.padding),
                NSLayoutConstraint.Create(this.titleLabel, (NSLayoutAttribute)ConstantTable.a(2), (NSLayoutRelation)ConstantTable.a(0), this.button, (NSLayoutAttribute)ConstantTable.a(2), (nfloat)ConstantTable.c(37), (nfloat)ConstantTable.a(0)),
                NSLayoutConstraint.Create(this.threshold2Label, (NSLayoutAttribute)ConstantTable.a(3), (NSLayoutRelation)ConstantTable.a(0), this.button, (NSLayoutAttribute)ConstantTable.a(3), (nfloat)ConstantTable.a(3), (nfloat)this.padding),
                NSLayoutConstraint.Create(this.threshold2Label, (NSLayoutAttribute)ConstantTable.a(6), (NSLayoutRelation)ConstantTable.a(0), this.button, (NSLayoutAttribute)ConstantTable.a(6), (nfloat)ConstantTable.a(3), (nfloat)ConstantTable.a(0)),
                NSLayoutConstraint.Create(this.threshold2Label, (NSLayoutAttribute)ConstantTable.a(2), (NSLayoutRelation)ConstantTable.a(0), this.button, (NSLayoutAttribute)ConstantTable.a(2), (nfloat)ConstantTable.c(38), (nfloat)ConstantTable.a(0)),
                NSLayoutConstraint.Create(this.threshold1Label, (NSLayoutAttribute)ConstantTable.a(3), (NSLayoutRelation)ConstantTable.a(0), this.button, (NSLayoutAttribute)ConstantTable.a(3), (nfloat)ConstantTable.a(3), (nfloat)this.padding),
                NSLayoutConstraint.Create(this.threshold1Label, (NSLayoutAttribute)ConstantTable.a(6), (NSLayoutRelation)ConstantTable.a(0), this.threshold2Label, (NSLayoutAttribute)ConstantTable.a(8), (nfloat)ConstantTable.a(3), (nfloat)ConstantTable.a(0)),
                NSLayoutConstraint.Create(this.threshold1Label, (NSLayoutAttribute)ConstantTable.a(2), (NSLayoutRelation)ConstantTable.a(0), this.button, (NSLayoutAttribute)ConstantTable.a(2), (nfloat)ConstantTable.c(38), (nfloat)ConstantTable.a(0)),
                NSLayoutConstraint.Create(this.directionImage, (NSLayoutAttribute)ConstantTable.a(1), (NSLayoutRelation)ConstantTable.a(0), this.button, (NSLayoutAttribute)ConstantTable.a(1), (nfloat)ConstantTable.a(3), (nfloat)(-this.padding - ConstantTable.a(3))),
                NSLayoutConstraint.Create(this.directionImage, (NSLayoutAttribute)ConstantTable.a(14), (NSLayoutRelation)ConstantTable.a(0), this.sourceLabel, (NSLayoutAttribute)ConstantTable.a(14), (nfloat)ConstantTable.a(3), (nfloat)(-1)),
                NSLayoutConstraint.Create(this.directionImage, (NSLayoutAttribute)ConstantTable.a(2), (NSLayoutRelation)ConstantTable.a(0), (nfloat)ConstantTable.a(3), (nfloat)ConstantTable.a(22)),
                NSLayoutConstraint.Create(this.directionImage, (NSLayoutAttribute)ConstantTable.a(4), (NSLayoutRelation)ConstantTable.a(0), (nfloat)ConstantTable.a(3), (nfloat)ConstantTable.a(14)),
                NSLayoutConstraint.Create(this.sourceLabel, (NSLayoutAttribute)ConstantTable.a(8), (NSLayoutRelation)ConstantTable.a(0), this.button, (NSLayoutAttribute)ConstantTable.a(8), (nfloat)ConstantTable.a(3), (nfloat)ConstantTable.a(8)),
                NSLayoutConstraint.Create(this.sourceLabel, (NSLayoutAttribute)ConstantTable.a(1), (NSLayoutRelation)ConstantTable.a(0), this.directionImage, (NSLayoutAttribute)ConstantTable.a(3), (nfloat)ConstantTable.a(3), (nfloat)(-1)),
                NSLayoutConstraint.Create(this.sourceLabel, (NSLayoutAttribute)ConstantTable.a(3), (NSLayoutRelation)ConstantTable.a(3), this.titleLabel, (NSLayoutAttribute)ConstantTable.a(1), (nfloat)ConstantTable.a(3), (nfloat)ConstantTable.a(3)),
                NSLayoutConstraint.Create(this.offsetLabel, (NSLayoutAttribute)ConstantTable.a(1), (NSLayoutRelation)ConstantTable.a(0), this.button, (NSLayoutAttribute)ConstantTable.a(1), (nfloat)ConstantTable.a(3), (nfloat)(-this.padding)),
                NSLayoutConstraint.Create(this.offsetLabel, (NSLayoutAttribute)ConstantTable.a(8), (NSLayoutRelation)ConstantTable.a(0), this.sourceLabel, (NSLayoutAttribute)ConstantTable.a(6), (nfloat)ConstantTable.a(3), (nfloat)this.labelSpacing),
                NSLayoutConstraint.Create(this.offsetLabel, (NSLayoutAttribute)ConstantTable.a(2), NSLayoutRelation.LessThanOrEqual, this.button, (NSLayoutAttribute)ConstantTable.a(2), (nfloat)ConstantTable.c(39), (nfloat)ConstantTable.a(0)),
                NSLayoutConstraint.Create(this.typeLabel, (NSLayoutAttribute)ConstantTable.a(8), (NSLayoutRelation)ConstantTable.a(0), this.offsetLabel, (NSLayoutAttribute)ConstantTable.a(6), (nfloat)ConstantTable.a(3), (nfloat)this.labelSpacing),
                NSLayoutConstraint.Create(this.typeLabel, (NSLayoutAttribute)ConstantTable.a(1), (NSLayoutRelation)ConstantTable.a(0), this.button, (NSLayoutAttribute)ConstantTable.a(1), (nfloat)ConstantTable.a(3), (nfloat)(-this.padding)),
                NSLayoutConstraint.Create(this.typeLabel, (NSLayoutAttribute)ConstantTable.a(2), NSLayoutRelation.LessThanOrEqual, this.button, (NSLayoutAttribute)ConstantTable.a(2), (nfloat)ConstantTable.c(39), (nfloat)ConstantTable.a(0)),
                NSLayoutConstraint.Create(this.modeLabel, (NSLayoutAttribute)ConstantTable.a(1), (NSLayoutRelation)ConstantTable.a(0), this.button, (NSLayoutAttribute)ConstantTable.a(1), (nfloat)ConstantTable.a(3), (nfloat)(-this.padding)),
                NSLayoutConstraint.Create(this.modeLabel, (NSLayoutAttribute)ConstantTable.a(8), (NSLayoutRelation)ConstantTable.a(0), this.typeLabel, (NSLayoutAttribute)ConstantTable.a(6), (nfloat)ConstantTable.a(3), (nfloat)this.labelSpacing),
                NSLayoutConstraint.Create(this.modeLabel, (NSLayoutAttribute)ConstantTable.a(2), NSLayoutRelation.LessThanOrEqual, this.button, (NSLayoutAttribute)ConstantTable.a(2), (nfloat)ConstantTable.c(39), (nfloat)ConstantTable.a(0))
            });

            // Applies the starting collapsed state. Later changes go through
            // OnHasThreshold2Changed, which checks Constraints first so the same constraint is
            // never added or removed twice.
            if (!viewModel.HasThreshold2)
            {
                this.AddConstraint(this.threshold2HeightConstraint);
            }

            this.AddToContainer(this.button);
            this.button.Activated += this.OnButtonActivated;
            // Called directly with the current value so the visibility is right from the start.
            // Like every change, it is posted through the synchronizer.
            this.OnTriggerOnChanged(viewModel.IsTriggerOn);
            this.AddConstraint(NSLayoutConstraint.Create(this, (NSLayoutAttribute)ConstantTable.a(2), (NSLayoutRelation)ConstantTable.a(0), (nfloat)ConstantTable.a(3), (nfloat)this.toolbarWidth));
        }

        /// <summary>
        /// Every binding result is added to disposables. A subscription left out of it would
        /// outlive the view. Some labels are fed by Localize with a converter, others by
        /// AttachMethodUp handlers. threshold2Label receives both kinds.
        /// </summary>
        private void BindViewModel()
        {
            // The title has fixed text from a resource key and watches no model property.
            this.disposables.Add(CocoaLocalisationExtensions.Localize(this.titleLabel, "Triggers.Title"));

            this.disposables.Add(CocoaLocalisationExtensions.Localize(
                this.threshold2Label,
                () => this.threshold2Label.StringValue,
                viewModel,
                new Expression<Func<object>>[] { () => viewModel.Threshold2 },
                ValueConverters.FormatEngineeringNumber));

            this.disposables.Add(CocoaLocalisationExtensions.Localize(
                this.typeLabel,
                () => this.typeLabel.StringValue,
                viewModel,
                new Expression<Func<object>>[] { () => viewModel.Type },
                this.FormatTriggerType));

            // Turns the button and both threshold labels on or off to match Available. The other
            // labels are left as they are.
            this.disposables.Add(viewModel.AttachMethodUp(() => viewModel.Available, this.OnAvailableChanged));
            this.disposables.Add((IDisposable)CommandBindingExtensions.BindCommand<ThemeSettingsItem>(RightButton, viewModel.NextThreshold));
            this.disposables.Add(viewModel.AttachMethodUp(() => viewModel.Threshold2, this.OnThreshold2Changed));
            this.disposables.Add(viewModel.AttachMethodUp(() => viewModel.Source, this.OnSourceChanged));
            this.disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsTriggerOn, this.OnTriggerOnChanged));
            // Pushes this view's IsHovered into the model's IsPanelOpen, so the model follows the
            // hover state.
            this.disposables.Add((IDisposable)NSObjectBindingExtensions.AttachPropertyUp<bool>(this, viewModel, () => this.IsHovered, () => viewModel.IsPanelOpen));
            this.disposables.Add(viewModel.AttachMethodUp(() => viewModel.Threshold1, this.OnThreshold1Changed));

            this.disposables.Add(CocoaLocalisationExtensions.Localize(
                this.modeLabel,
                () => this.modeLabel.StringValue,
                viewModel,
                new Expression<Func<object>>[] { () => viewModel.Mode },
                this.FormatTriggerMode));

            this.disposables.Add(viewModel.AttachMethodUp(() => viewModel.Direction, this.OnDirectionChanged));
            this.disposables.Add((IDisposable)CommandBindingExtensions.BindCommand<ThemeSettingsItem>(LeftButton, viewModel.PreviousThreshold));

            this.disposables.Add(CocoaLocalisationExtensions.Localize(
                this.offsetLabel,
                () => this.offsetLabel.StringValue,
                viewModel,
                new Expression<Func<object>>[] { () => viewModel.Offset },
                ValueConverters.FormatEngineeringNumber));

            this.disposables.Add(viewModel.AttachMethodUp(() => viewModel.Color, this.OnColorChanged));
            this.disposables.Add(viewModel.AttachMethodUp(() => viewModel.HasThreshold2, this.OnHasThreshold2Changed));
            // Theme changes reach this view separately from the model bindings. Only the threshold
            // labels need repainting here, because their colour was set once when they were
            // created.
            this.disposables.Add(Velbebex.Services.Themes.Theme.ThemeChanged.Subscribe(this.OnThemeChanged));
        }

        /// <summary>
        /// The hidden flag comes from comparing isTriggerOn with a table value, and that one flag
        /// is applied to six subviews. The title and mode labels are never hidden here, so they
        /// stay visible whatever the trigger state is.
        /// </summary>
        private void OnTriggerOnChanged(bool isTriggerOn)
        {
            synchronizer.InvokeOnMainThread(() =>
            {
                bool hidden = (isTriggerOn ? 1 : 0) == ConstantTable.a(0);
                this.directionImage.Hidden = hidden;
                this.threshold2Label.Hidden = hidden;
                this.typeLabel.Hidden = hidden;
                this.sourceLabel.Hidden = hidden;
                this.threshold1Label.Hidden = hidden;
                this.offsetLabel.Hidden = hidden;
            });
        }

        private void OnButtonActivated(object sender, EventArgs args)
        {
            viewModel.ShowPanel.Execute(null);
        }

        /// <summary>
        /// The converter receives the values of the watched expressions passed to Localize. Only
        /// the mode is watched here, so a single element is taken and cast to TriggerMode. A
        /// different type in that slot throws an InvalidCastException.
        /// </summary>
        private string FormatTriggerMode(object[] values)
        {
            return TriggerLocalisations.ToResourceString((TriggerMode)values[ConstantTable.a(0)]);
        }

        /// <summary>
        /// Same pattern as FormatTriggerMode, but for the trigger type. The value is cast to
        /// TriggerType before being turned into a resource string.
        /// </summary>
        private string FormatTriggerType(object[] values)
        {
            return TriggerLocalisations.ToResourceString((TriggerType)values[ConstantTable.a(0)]);
        }

        /// <summary>
        /// Builds a read-only, single-line, borderless text field themed through TextTheme. It
        /// registers the field with the caller's disposables before returning it, so the caller
        /// does not have to track it separately.
        /// </summary>
        private static ThemedTextField2 CreateTextField(NSFont font, CompositeDisposable disposables)
        {
            ThemedTextField2 textField = new ThemedTextField2
            {
                Enabled = ConstantTable.a(3) != 0,
                Editable = ConstantTable.a(0) != 0,
                Bezeled = ConstantTable.a(0) != 0,
                Bordered = ConstantTable.a(0) != 0,
                DrawsBackground = ConstantTable.a(0) != 0,
                Alignment = (NSTextAlignment)ConstantTable.a(0),
                UsesSingleLineMode = ConstantTable.a(3) != 0,
                TextTheme = (ThemeArgs)ConstantTable.a(73),
                Font = font,
                TranslatesAutoresizingMaskIntoConstraints = ConstantTable.a(0) != 0,
                LineBreakMode = (NSLineBreakMode)ConstantTable.a(6)
            };
            disposables.Add(textField);
            return textField;
        }

        /// <summary>
        /// Unlike CreateTextField, the colour is a fixed NSColor taken from the theme at creation
        /// time and is not followed automatically. Callers must recolour the label themselves on a
        /// theme change, as ApplyThemeColors does for the threshold labels.
        /// </summary>
        private static EllipsizedLabel CreateLabel(NSFont font, NSTextAlignment alignment, ThemeArgs theme, CompositeDisposable disposables)
        {
            EllipsizedLabel label = new EllipsizedLabel(font, ConstantTable.c(7))
            {
                Enabled = ConstantTable.a(3) != 0,
                Editable = ConstantTable.a(0) != 0,
                Bezeled = ConstantTable.a(0) != 0,
                Bordered = ConstantTable.a(0) != 0,
                DrawsBackground = ConstantTable.a(0) != 0,
                Alignment = alignment,
                UsesSingleLineMode = ConstantTable.a(3) != 0,
                TextColor = ThemeColorExtensions.ToNSColor(theme),
                TranslatesAutoresizingMaskIntoConstraints = ConstantTable.a(0) != 0
            };
            disposables.Add(label);
            return label;
        }

        /// <summary>
        /// The click handler is detached before the disposables are released, so an Activated event
        /// cannot reach the model after the bindings are gone. Nothing is torn down when disposing
        /// is false, and the base class always gets the call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.button.Activated -= this.OnButtonActivated;
                this.disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// MaxWidth is set to the current frame width before the text is assigned, so the
        /// truncation is measured against the space the layout actually gave the label. The number
        /// is formatted first and the result is then passed through the localizer.
        /// </summary>
        private void OnThreshold1Changed(EngineeringNumber threshold1)
        {
            synchronizer.InvokeOnMainThread(() =>
            {
                this.threshold1Label.MaxWidth = this.threshold1Label.Frame.Width;
                this.threshold1Label.StringValue = localizer.GetString(ValueConverters.FormatEngineeringNumber(new object[] { threshold1 }));
            });
        }

        /// <summary>
        /// Mirrors OnThreshold1Changed for the second threshold. This label is also written by its
        /// Localize binding, so whichever update runs last decides the text shown.
        /// </summary>
        private void OnThreshold2Changed(EngineeringNumber threshold2)
        {
            synchronizer.InvokeOnMainThread(() =>
            {
                this.threshold2Label.MaxWidth = this.threshold2Label.Frame.Width;
                this.threshold2Label.StringValue = localizer.GetString(ValueConverters.FormatEngineeringNumber(new object[] { threshold2 }));
            });
        }

        /// <summary>
        /// A null source shows as empty text. The width allowed for the text is the gap between the
        /// icon's right edge and the title's left edge, less a table amount. For example, an icon
        /// ending at 40 and a title starting at 100 leave 60 minus that amount.
        /// </summary>
        private void OnSourceChanged(string sourceText)
        {
            synchronizer.InvokeOnMainThread(() =>
            {
                this.sourceLabel.StringValue = sourceText ?? "";
                nfloat imageRight = this.directionImage.Frame.Right;
                nfloat titleLeft = this.titleLabel.Frame.Left;
                this.sourceLabel.MaxWidth = titleLeft - imageRight - (nfloat)ConstantTable.a(1);
            });
        }

        /// <summary>
        /// The color argument is not used; the handler reads the model's current Color again. Only
        /// the source label follows this colour.
        /// </summary>
        private void OnColorChanged(Color color)
        {
            synchronizer.InvokeOnMainThread(() =>
            {
                NSColor textColor = ValueConverters.ToNativeColor(viewModel.Color);
                this.sourceLabel.TextColor = textColor;
            });
        }

        /// <summary>
        /// Changes only the icon name on the existing image, so its constraints and its entry in
        /// disposables stay valid.
        /// </summary>
        private void OnDirectionChanged(ReactiveTriggerThresholdDirection direction)
        {
            synchronizer.InvokeOnMainThread(() => this.directionImage.IconName = TriggerLocalisations.ToTriggerToolbarDirectionImage(direction));
        }

        /// <summary>
        /// The Contains checks make this safe to call with the same value twice in a row. It never
        /// adds a second copy or removes a constraint that is not present. Threshold1 drops to the
        /// medium font when a second threshold is shown, and goes back to the large font when it is
        /// collapsed.
        /// </summary>
        private void OnHasThreshold2Changed(bool hasThreshold2)
        {
            synchronizer.InvokeOnMainThread(() =>
            {
                if (hasThreshold2)
                {
                    if (this.Constraints.Contains(this.threshold2HeightConstraint))
                    {
                        this.RemoveConstraint(this.threshold2HeightConstraint);
                    }
                }
                else if (!this.Constraints.Contains(this.threshold2HeightConstraint))
                {
                    this.AddConstraint(this.threshold2HeightConstraint);
                }

                this.threshold1Label.ApplyFont(hasThreshold2 ? AppFonts.SystemFontMedium : AppFonts.SystemFontLarge);
            });
        }

        private void OnAvailableChanged(bool isEnabled)
        {
            synchronizer.InvokeOnMainThread(() =>
            {
                this.button.Enabled = isEnabled;
                this.threshold1Label.Enabled = isEnabled;
                this.threshold2Label.Enabled = isEnabled;
            });
        }

        /// <summary>
        /// Defers the recolouring to the main thread, because ThemeChanged may fire on another
        /// thread.
        /// </summary>
        private void OnThemeChanged(Theme theme)
        {
            synchronizer.InvokeOnMainThread(this.ApplyThemeColors);
        }

        /// <summary>
        /// Applies the same theme argument that CreateLabel used, to both threshold labels. The
        /// ThemedTextField2 labels and the model-coloured source label are not touched here.
        /// </summary>
        private void ApplyThemeColors()
        {
            NSColor textColor = ThemeColorExtensions.ToNSColor((ThemeArgs)ConstantTable.a(73));
            this.threshold1Label.TextColor = textColor;
            this.threshold2Label.TextColor = textColor;
        }
    }
}
