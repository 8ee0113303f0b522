/*
 * Builds one row of a probe mismatch dialog for a single channel. From left to right the row shows
 * the channel name, the expected probe's image and name, a popup selector for the actual probe,
 * and a status icon above a status caption. CreateViews builds the views and their constraints.
 * CreateBindings then ties them to the ProbeMismatchItemViewModel, and the handlers redraw
 * colours, icons and label visibility whenever the view model's state, enabled and availability
 * flags change. Every view and binding handle goes into one CompositeDisposable, which Dispose
 * releases in one call.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Cocoa.Binding;
using Velbebex.ViewModels.Dialogs.ProbeMismatch;
using Velbebex.Services.Extensions;
using Velbebex.Services.Themes;
using CoreGraphics;
using System.Linq.Expressions;
using Velbebex.Services.Definitions;
using Velbebex.GarraRio.Reactive.Probes;

namespace SerialDecodingViews
{
    public partial class ProbeMismatchItemView : NSView
    {
        /// <summary>
        /// The view model is fixed at construction. Every binding and handler reads its current
        /// values rather than caching them.
        /// </summary>
        private readonly ProbeMismatchItemViewModel viewModel;
        /// <summary>
        /// Each of these fields stays null until CreateViews assigns it, so no handler may run
        /// before the constructor has called CreateViews.
        /// </summary>
        private NSTextField expectedLabel;
        private NSTextField expectedNameLabel;
        private StreamImageView expectedProbeImage;
        private AppKit.NSView expectedProbePanel;
        private NSTextField expectedChannelOffLabel;
        private NSTextField expectedChannelUndefinedLabel;
        /// <summary>
        /// The selector fills the actual probe's column on its own. It shares that column with the
        /// two actual-channel labels and is also the control Dispose and OnPopupCloseRequested
        /// click on.
        /// </summary>
        private PopupPanelView actualSelector;
        private NSTextField actualChannelOffLabel;
        private NSTextField actualChannelUndefinedLabel;
        private CachedIconImage statusIcon;
        private NSTextField loadingLabel;

        /// <summary>
        /// Holds both the subviews and the binding handles, so disposing it releases all of them
        /// together.
        /// </summary>
        private readonly CompositeDisposable subscriptions = new CompositeDisposable();

        /// <summary>
        /// The order is required: bindings reference the fields that CreateViews assigns.
        /// Invalidate comes last, so any change notifications it raises find the handlers already
        /// attached.
        /// </summary>
        public ProbeMismatchItemView(ProbeMismatchItemViewModel viewModel)
        {
            this.viewModel = viewModel;

            CreateViews();
            CreateBindings();
            viewModel.Invalidate();
        }

        /// <summary>
        /// Lays out four columns in one row. The channel label is pinned left and the status stack
        /// is pinned right, both with fixed widths. The expected column runs from the channel
        /// label's right edge to the selector's left edge, and the actual column ends where the
        /// status stack begins. The off and undefined labels in each column share that column's
        /// horizontal span and vertical centre, so they sit on top of the probe view there.
        /// </summary>
        private void CreateViews()
        {
            // WantsLayer must be set before Layer is read, because the backing layer does not
            // exist until then.
            WantsLayer = true;
            Layer.BackgroundColor = ThemeColorExtensions.ToCGColor(ThemeArgs.ColumnShade1Background);

            this.expectedLabel = new NSTextField()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = NSFont.SystemFontOfSize((nfloat)(Fonts.ExtraLarge * ConstantTable.d(5))),
                Alignment = NSTextAlignment.Center,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                UsesSingleLineMode = true,
            };
            // Adding the view itself to subscriptions means disposing subscriptions also disposes
            // the native view.
            subscriptions.Add(expectedLabel);

            this.expectedProbeImage = new StreamImageView
            {
                CanDrawSubviewsIntoLayer = true,
                ImageScaling = NSImageScale.ProportionallyUpOrDown,
                Animates = true,
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            subscriptions.Add(expectedProbeImage);

            this.expectedNameLabel = new NSTextField()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = AppFonts.SystemFont,
                Alignment = NSTextAlignment.Center,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                UsesSingleLineMode = false,
            };
            subscriptions.Add(expectedNameLabel);

            // The panel groups the image and the name so they can be constrained as one block
            // between the channel label and the selector.
            this.expectedProbePanel = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };
            expectedProbePanel.AddSubview(this.expectedProbeImage);
            expectedProbePanel.AddSubview(this.expectedNameLabel);

            // The image has a fixed size and is centred. The name label sits directly beneath it
            // and may shrink between the panel's edges, but it always stays centred and reaches
            // the panel's bottom.
            expectedProbePanel.AddConstraints(new NSLayoutConstraint[]
            {
                expectedProbeImage.TopAnchor.ConstraintEqualToAnchor(anchor: expectedProbePanel.TopAnchor, constant: (nfloat)ConstantTable.c(7)),
                expectedProbeImage.BottomAnchor.ConstraintEqualToAnchor(anchor: expectedNameLabel.TopAnchor, constant: 0),
                expectedProbeImage.CenterXAnchor.ConstraintEqualToAnchor(anchor: expectedProbePanel.CenterXAnchor, constant: 0),
                expectedProbeImage.WidthAnchor.ConstraintEqualToConstant(constant: ConstantTable.a(187)),
                expectedProbeImage.HeightAnchor.ConstraintEqualToConstant(constant: ConstantTable.a(71)),

                expectedNameLabel.TopAnchor.ConstraintEqualToAnchor(anchor: expectedProbeImage.BottomAnchor, constant: 0),
                expectedNameLabel.RightAnchor.ConstraintLessThanOrEqualToAnchor(anchor: expectedProbePanel.RightAnchor),
                expectedNameLabel.LeftAnchor.ConstraintGreaterThanOrEqualToAnchor(anchor: expectedProbePanel.LeftAnchor),
                expectedNameLabel.BottomAnchor.ConstraintEqualToAnchor(anchor: expectedProbePanel.BottomAnchor, constant: 0),
                expectedNameLabel.CenterXAnchor.ConstraintEqualToAnchor(anchor: expectedProbePanel.CenterXAnchor, constant: 0),
            });
            subscriptions.Add(expectedProbePanel);

            // Shown in the expected column in place of the probe panel. It has the same font as
            // the other three channel labels and is localized in CreateBindings.
            this.expectedChannelOffLabel = new NSTextField()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = NSFont.SystemFontOfSize((nfloat)(Fonts.ExtraLarge * ConstantTable.d(27))),
                Alignment = NSTextAlignment.Center,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                UsesSingleLineMode = false,
            };
            subscriptions.Add(expectedChannelOffLabel);

            this.expectedChannelUndefinedLabel = new NSTextField()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = NSFont.SystemFontOfSize((nfloat)(Fonts.ExtraLarge * ConstantTable.d(27))),
                Alignment = NSTextAlignment.Center,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                UsesSingleLineMode = false,
            };
            subscriptions.Add(expectedChannelUndefinedLabel);

            // The selector starts from the view model's current resource ids. CreateBindings then
            // keeps ImageKey and TitleKey in step with later changes to those ids.
            this.actualSelector = new PopupPanelView(viewModel.ActualLongNameResourceId, viewModel.ActualImageResourceId, "Probes.ProbeVelbebexConnectNotDetected", viewModel.ChannelProbeOptionViewModel);
            subscriptions.Add(actualSelector);

            this.actualChannelOffLabel = new NSTextField()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = NSFont.SystemFontOfSize((nfloat)(Fonts.ExtraLarge * ConstantTable.d(27))),
                Alignment = NSTextAlignment.Center,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                UsesSingleLineMode = false,
            };
            subscriptions.Add(actualChannelOffLabel);

            this.actualChannelUndefinedLabel = new NSTextField()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = NSFont.SystemFontOfSize((nfloat)(Fonts.ExtraLarge * ConstantTable.d(27))),
                Alignment = NSTextAlignment.Center,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                UsesSingleLineMode = false,
            };
            subscriptions.Add(actualChannelUndefinedLabel);

            // Picks the first icon from the state at construction time, because OnStateChanged
            // only updates the icon once a state change comes through the binding.
            var iconName = GetImageResourceForState(viewModel.State);

            this.statusIcon = new CachedIconImage(iconName, ConstantTable.a(43), ConstantTable.a(43))
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            subscriptions.Add(statusIcon);

            this.loadingLabel = new NSTextField()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = AppFonts.SystemFont,
                Alignment = NSTextAlignment.Center,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                UsesSingleLineMode = true,
            };
            subscriptions.Add(loadingLabel);

            // The icon and caption go in with AddSubview, not as arranged subviews, so the
            // explicit constraints below are what place them rather than the stack's own
            // arrangement.
            var stackView = new NSStackView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Orientation = NSUserInterfaceLayoutOrientation.Vertical,
                Spacing = 8,
                Alignment = NSLayoutAttribute.Baseline,
                AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
                DetachesHiddenViews = false,
                WantsLayer = true,
            };
            // The background can be set here because the initializer has already turned WantsLayer
            // on for the stack view.
            stackView.Layer.BackgroundColor = ThemeColorExtensions.ToCGColor(ThemeArgs.ColumnShade1Background);
            subscriptions.Add(stackView);

            this.AddSubview(expectedLabel);
            this.AddSubview(expectedProbePanel);
            this.AddSubview(expectedChannelOffLabel);
            this.AddSubview(expectedChannelUndefinedLabel);
            this.AddSubview(actualSelector);
            this.AddSubview(actualChannelOffLabel);
            this.AddSubview(actualChannelUndefinedLabel);
            stackView.AddSubview(statusIcon);
            stackView.AddSubview(loadingLabel);

            // The icon is fixed-size, centred and at the top. The caption fills the full stack
            // width beneath it, and its bottom defines the stack's height.
            stackView.AddConstraints(new NSLayoutConstraint[]
            {
                statusIcon.TopAnchor.ConstraintEqualToAnchor(anchor: stackView.TopAnchor, constant: 0),
                statusIcon.CenterXAnchor.ConstraintEqualToAnchor(anchor: stackView.CenterXAnchor, constant: 0),
                statusIcon.LeftAnchor.ConstraintGreaterThanOrEqualToAnchor(anchor: stackView.LeftAnchor),
                statusIcon.RightAnchor.ConstraintLessThanOrEqualToAnchor(anchor: stackView.RightAnchor),
                statusIcon.WidthAnchor.ConstraintEqualToConstant(constant: ConstantTable.a(43)),
                statusIcon.HeightAnchor.ConstraintEqualToConstant(constant: ConstantTable.a(43)),

                loadingLabel.TopAnchor.ConstraintEqualToAnchor(anchor: statusIcon.BottomAnchor, constant: 0),
                loadingLabel.LeftAnchor.ConstraintEqualToAnchor(anchor: stackView.LeftAnchor, constant: 0),
                loadingLabel.RightAnchor.ConstraintEqualToAnchor(anchor: stackView.RightAnchor, constant: 0),
                loadingLabel.BottomAnchor.ConstraintEqualToAnchor(anchor: stackView.BottomAnchor, constant: 0),
            });

            this.AddSubview(stackView);

            // Only the width follows the superview's autoresizing. Height comes from the
            // constraints added next.
            this.AutoresizingMask = NSViewResizingMask.WidthSizable;

            // Both vertically placed columns use the same top and bottom offsets, so the expected
            // panel and the selector line up. The labels and the status stack are centred on the
            // row's vertical middle instead.
            this.AddConstraints(new NSLayoutConstraint[]
            {
                expectedLabel.CenterYAnchor.ConstraintEqualToAnchor(anchor: this.CenterYAnchor, constant: 0),
                expectedLabel.LeftAnchor.ConstraintEqualToAnchor(anchor: this.LeftAnchor, constant: 0),
                expectedLabel.WidthAnchor.ConstraintEqualToConstant(constant: ConstantTable.a(184)),

                expectedProbePanel.LeftAnchor.ConstraintEqualToAnchor(anchor: expectedLabel.RightAnchor, constant: 0),
                expectedProbePanel.TopAnchor.ConstraintEqualToAnchor(anchor: this.TopAnchor, constant: (nfloat)ConstantTable.c(7)),
                expectedProbePanel.RightAnchor.ConstraintEqualToAnchor(anchor: actualSelector.LeftAnchor, constant: 0),
                expectedProbePanel.BottomAnchor.ConstraintEqualToAnchor(anchor: this.BottomAnchor, constant: (nfloat)ConstantTable.c(86)),

                expectedChannelOffLabel.LeftAnchor.ConstraintEqualToAnchor(anchor: expectedLabel.RightAnchor, constant: 0),
                expectedChannelOffLabel.RightAnchor.ConstraintEqualToAnchor(anchor: actualSelector.LeftAnchor, constant: 0),
                expectedChannelOffLabel.CenterYAnchor.ConstraintEqualToAnchor(anchor: this.CenterYAnchor, constant: 0),

                expectedChannelUndefinedLabel.LeftAnchor.ConstraintEqualToAnchor(anchor: expectedLabel.RightAnchor, constant: 0),
                expectedChannelUndefinedLabel.RightAnchor.ConstraintEqualToAnchor(anchor: actualSelector.LeftAnchor, constant: 0),
                expectedChannelUndefinedLabel.CenterYAnchor.ConstraintEqualToAnchor(anchor: this.CenterYAnchor, constant: 0),

                actualSelector.TopAnchor.ConstraintEqualToAnchor(anchor: this.TopAnchor, constant: (nfloat)ConstantTable.c(7)),
                actualSelector.BottomAnchor.ConstraintEqualToAnchor(anchor: this.BottomAnchor, constant: (nfloat)ConstantTable.c(86)),
                actualSelector.RightAnchor.ConstraintEqualToAnchor(anchor: stackView.LeftAnchor, constant: 0),

                actualChannelOffLabel.LeftAnchor.ConstraintEqualToAnchor(anchor: expectedProbePanel.RightAnchor, constant: 0),
                actualChannelOffLabel.RightAnchor.ConstraintEqualToAnchor(anchor: stackView.LeftAnchor, constant: 0),
                actualChannelOffLabel.CenterYAnchor.ConstraintEqualToAnchor(anchor: this.CenterYAnchor, constant: 0),

                actualChannelUndefinedLabel.LeftAnchor.ConstraintEqualToAnchor(anchor: expectedProbePanel.RightAnchor, constant: 0),
                actualChannelUndefinedLabel.RightAnchor.ConstraintEqualToAnchor(anchor: stackView.LeftAnchor, constant: 0),
                actualChannelUndefinedLabel.CenterYAnchor.ConstraintEqualToAnchor(anchor: this.CenterYAnchor, constant: 0),

                stackView.RightAnchor.ConstraintEqualToAnchor(anchor: this.RightAnchor, constant: 0),
                stackView.CenterYAnchor.ConstraintEqualToAnchor(anchor: this.CenterYAnchor, constant: 0),
                stackView.WidthAnchor.ConstraintEqualToConstant(constant: ConstantTable.a(184))
            });
        }

        /// <summary>
        /// Each binding handle goes into subscriptions so it ends with the view. Text-producing
        /// bindings hand back resource keys, which Localize resolves to display strings.
        /// </summary>
        private void CreateBindings()
        {
            subscriptions.Add(expectedLabel.AttachPropertyUp(() => expectedLabel.StringValue, viewModel, () => viewModel.Channel));
            subscriptions.Add(viewModel.AttachMethodUp(() => viewModel.State, OnStateChanged));
            // The key list makes viewModel.State changes re-run GetLoadingLabelText. That method
            // reads State directly and ignores the args it is passed.
            subscriptions.Add(loadingLabel.Localize(() => loadingLabel.StringValue, viewModel, new Expression<Func<object>>[] { () => viewModel.State }, GetLoadingLabelText));
            // The selector lambda returns the first tracked value as a string. It yields null when
            // the array is empty or when that value is not a string.
            subscriptions.Add(expectedNameLabel.Localize(() => expectedNameLabel.StringValue, viewModel, new Expression<Func<object>>[] { () => viewModel.ExpectedLongNameResourceId }, (args) => {
                return args.FirstOrDefault() as string;
            }));
            subscriptions.Add(actualSelector.AttachPropertyUp(() => actualSelector.ImageKey, viewModel, () => viewModel.ActualImageResourceId));
            subscriptions.Add(actualSelector.AttachPropertyUp(() => actualSelector.TitleKey, viewModel, () => viewModel.ActualLongNameResourceId));
            // Uses the same first-argument lambda as the name label, but here the resulting
            // resource key feeds the probe image's ImageData.
            subscriptions.Add(expectedProbeImage.Localize(() => expectedProbeImage.ImageData, viewModel, new Expression<Func<object>>[] { () => viewModel.ExpectedImageResourceId }, (args) => {
                return args.FirstOrDefault() as string;
            }));
            subscriptions.Add(viewModel.AttachMethodUp(() => viewModel.Color, SetLabelColor));
            subscriptions.Add(actualSelector.AttachPropertyUp(() => actualSelector.Enabled, viewModel, () => viewModel.Enabled));
            // Each notification from PopupCloseEventSource is forwarded to OnPopupCloseRequested.
            subscriptions.Add(viewModel.AttachMethodUp(() => viewModel.PopupCloseEventSource, OnPopupCloseRequested));
            // The expected column has two separate triggers, ExpectedChannelEnabled and
            // ExpectedAvailable, and the actual column has two matching ones. Each trigger goes to
            // its own handler, and each handler passes both current flags on.
            subscriptions.Add(viewModel.AttachMethodUp(() => viewModel.ExpectedChannelEnabled, OnExpectedLabelsVisibilityChanged));
            subscriptions.Add(viewModel.AttachMethodUp(() => viewModel.ExpectedAvailable, OnExpectedLabelsEnabledChanged));
            subscriptions.Add(viewModel.AttachMethodUp(() => viewModel.ActualChannelEnabled, OnActualLabelsVisibilityChanged));
            subscriptions.Add(viewModel.AttachMethodUp(() => viewModel.ActualAvailable, OnActualLabelsEnabledChanged));
            subscriptions.Add(viewModel.AttachMethodUp(() => viewModel.Enabled, OnEnabledChanged));
            // These four captions use fixed resource keys, so no view model property is tracked
            // for them.
            subscriptions.Add(expectedChannelOffLabel.Localize("Probes.ChannelOff"));
            subscriptions.Add(actualChannelOffLabel.Localize("Probes.ChannelOff"));
            subscriptions.Add(expectedChannelUndefinedLabel.Localize("Probes.ChannelUnavailable"));
            subscriptions.Add(actualChannelUndefinedLabel.Localize("Probes.ChannelUnavailable"));
        }

        /// <summary>
        /// Maps the current state to a resource key for the status caption. Any state not listed,
        /// such as Mismatch, falls to the default and gets CommonTerms.Empty. So a Mismatch row
        /// shows the tick icon with a blank caption.
        /// </summary>
        private string GetLoadingLabelText(object[] args)
        {
            var state = viewModel.State;
            switch (state)
            {
                default:
                    return "CommonTerms.Empty";
                case ProbeMatchItemState.Match:
                    return "Probes.ProbeMatch";
                case ProbeMatchItemState.RangeMismatch:
                    return "Probes.ProbeRangeMismatch";
                case ProbeMatchItemState.Incompatible:
                    return "Probes.ProbeIncompatible";
                case ProbeMatchItemState.Undefined:
                    return "Probes.ProbeUndefinedUnit";
                case ProbeMatchItemState.NotAvailable:
                    return "Probes.ProbeMissing";
            }
        }

        /// <summary>
        /// Applies the state in three places: the icon's tint, its image, and the selector's
        /// alternate title. It then recomputes the selector background, which depends on State as
        /// well as Enabled.
        /// </summary>
        private void OnStateChanged(ProbeMatchItemState probeMatchItemState)
        {
            statusIcon.Tint = GetTextColor(probeMatchItemState);
            statusIcon.IconName = GetImageResourceForState(probeMatchItemState);
            // The alternate title is hidden only for NotAvailable and shown for every other state.
            actualSelector.AlternateTitleHidden = probeMatchItemState == ProbeMatchItemState.NotAvailable;
            this.UpdateActualLabelState();
        }

        /// <summary>
        /// Disabled always wins and gives the disabled background whatever the state is. When
        /// enabled, only Incompatible gets the error background. For example, Enabled true with
        /// RangeMismatch gives the base background, and Enabled false with Incompatible gives the
        /// disabled one.
        /// </summary>
        private void UpdateActualLabelState()
        {
            if (viewModel.Enabled)
            {
                actualSelector.BackgroundTheme = viewModel.State == ProbeMatchItemState.Incompatible ? ThemeArgs.ColumnBaseStatusError : ThemeArgs.ColumnBaseBackground;

                return;
            }

            actualSelector.BackgroundTheme = ThemeArgs.ColumnBaseDisabledBackground;
        }

        /// <summary>
        /// The bool argument is not read. Every notification results in one OnClick on the
        /// selector, the same call Dispose makes before teardown.
        /// </summary>
        private void OnPopupCloseRequested(bool close)
        {
            actualSelector?.OnClick();
        }

        /// <summary>
        /// Mismatch, Match and RangeMismatch share the tick icon. Incompatible gets the cross.
        /// Undefined, NotAvailable and any other value fall to the question mark.
        /// </summary>
        private static string GetImageResourceForState(ProbeMatchItemState state)
        {
            switch (state)
            {
                case ProbeMatchItemState.Mismatch:
                case ProbeMatchItemState.Match:
                case ProbeMatchItemState.RangeMismatch:
                    return "IconsImages.Mismatch_DeviceMismatchTick_alpha_216x216";
                case ProbeMatchItemState.Incompatible:
                    return "IconsImages.Mismatch_DeviceMismatchCross_alpha_216x216";
                default:
                    return "IconsImages.Mismatch_QuestionMark_alpha_216x216";
            }
        }

        /// <summary>
        /// Supplies the status icon's tint. Match uses the normal text colour, Incompatible the
        /// error colour and RangeMismatch the warning colour. Every other state, Mismatch included,
        /// gets the muted colour.
        /// </summary>
        private static Velbebex.Common.Types.Drawing.Color GetTextColor(ProbeMatchItemState probeMatchItemState)
        {
            switch (probeMatchItemState)
            {
                case ProbeMatchItemState.Match:
                    return ThemeArgs.ColumnBaseText.ToResourcedHTMLColour();
                case ProbeMatchItemState.Incompatible:
                    return ThemeArgs.ColumnBaseStatusError.ToResourcedHTMLColour();
                case ProbeMatchItemState.RangeMismatch:
                    return ThemeArgs.ColumnBaseStatusWarning.ToResourcedHTMLColour();
                default:
                    return ThemeArgs.ColumnBaseMuteText.ToResourcedHTMLColour();
            }
        }

        /// <summary>
        /// The selector's popup is dismissed on the explicit path only, as the finalizer thread
        /// must not touch it. It runs before the subscriptions are torn down, while the selector
        /// is still live. The null-conditional covers a dispose that comes before CreateViews has
        /// assigned the field.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                actualSelector?.OnClick();
                this.subscriptions.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Reads viewModel.Color rather than the color argument, converts it to a native colour,
        /// and applies it only to the channel label. The probe name and the status caption keep
        /// their own colours.
        /// </summary>
        private void SetLabelColor(Velbebex.Common.Types.Drawing.Color color)
        {
            var colour = ValueConverters.ToNativeColor(viewModel.Color);
            expectedLabel.TextColor = colour;
        }

        /// <summary>
        /// The new visible flag is paired with the current ExpectedAvailable, so
        /// OnLabelsVisibilityChanged always receives both expected-column flags together.
        /// </summary>
        private void OnExpectedLabelsVisibilityChanged(bool visible)
        {
            OnLabelsVisibilityChanged(expectedProbePanel, expectedChannelOffLabel, expectedChannelUndefinedLabel, visible, viewModel.ExpectedAvailable);
        }

        /// <summary>
        /// This is the mirror of the handler above. For example, if ExpectedAvailable turns false,
        /// the call goes out with the current ExpectedChannelEnabled and false.
        /// </summary>
        private void OnExpectedLabelsEnabledChanged(bool isEnabled)
        {
            OnLabelsVisibilityChanged(expectedProbePanel, expectedChannelOffLabel, expectedChannelUndefinedLabel, viewModel.ExpectedChannelEnabled, isEnabled);
        }

        /// <summary>
        /// In the actual column the selector takes the place of the probe panel, so it is passed as
        /// the first view alongside the actual-channel labels.
        /// </summary>
        private void OnActualLabelsVisibilityChanged(bool visible)
        {
            OnLabelsVisibilityChanged(actualSelector, actualChannelOffLabel, actualChannelUndefinedLabel, visible, viewModel.ActualAvailable);
        }

        /// <summary>
        /// Pairs the new availability with the current ActualChannelEnabled, just as the
        /// expected-column handler does.
        /// </summary>
        private void OnActualLabelsEnabledChanged(bool isEnabled)
        {
            OnLabelsVisibilityChanged(actualSelector, actualChannelOffLabel, actualChannelUndefinedLabel, viewModel.ActualChannelEnabled, isEnabled);
        }

        /// <summary>
        /// The enabled value itself is not used here. UpdateActualLabelState reads
        /// viewModel.Enabled again and combines it with the current State.
        /// </summary>
        private void OnEnabledChanged(bool enabled)
        {
            this.UpdateActualLabelState();
        }
    }

}
