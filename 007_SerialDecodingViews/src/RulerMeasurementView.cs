/*
 * Builds one row of a ruler-measurement panel: a colour swatch, two editable range inputs each
 * overlaid by a placeholder label, a difference label and a lock toggle, all bound to a
 * SingleRulerMeasurementViewModel. The constructor builds the controls and constraints first, then
 * registers bindings, then invalidates the view model, and the bindings depend on that order
 * because they dereference the fields that BuildLayout fills. Text for the inputs and the
 * difference label comes from FormatMeasurement and FormatDifference, and view-model properties
 * drive colour, lock state and row height through small setter methods. Every binding's disposable
 * is held in one CompositeDisposable that Dispose releases together with the button handler.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using AppKit;
using CoreGraphics;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.Helpers.Extensions;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Engineering.NumberFormat;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Graph;
using System.Reactive.Disposables;
using Foundation;
using Velbebex.MVVM.IoC;

#nullable enable

namespace SerialDecodingViews
{
    public class RulerMeasurementView : NSView
    {
        /// <summary>
        /// Collects the disposables returned by every binding in BindViewModel so that Dispose can
        /// release them in one call.
        /// </summary>
        readonly CompositeDisposable disposables = new CompositeDisposable();
        private SingleRulerMeasurementViewModel viewModel;
        private INumberFormatSignificantFigures significantFiguresFormat;
        private INumberFormatSiDecimalPlaces decimalPlacesFormat;
        private NSView? colorIndicator;
        private RangeInputView<SingleRulerMeasurementViewModel>? firstInput;
        private RangeInputView<SingleRulerMeasurementViewModel>? secondInput;
        private ThemedTextField2? firstPlaceholder;
        private ThemedTextField2? secondPlaceholder;
        private ThemedTextField2? differenceLabel;
        /// <summary>
        /// Resolved once per view from the shared container by name. It supplies the placeholder
        /// text handed to both number formats.
        /// </summary>
        private Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");
        private ThemedButton3? lockButton;
        /// <summary>
        /// Fixed height for the whole row, created with a constant of 0. SetActiveHeight later
        /// switches it between 0 and 20.
        /// </summary>
        private NSLayoutConstraint? heightConstraint;

        /// <summary>
        /// BuildLayout must run before BindViewModel, because the bindings use the controls with
        /// the null-forgiving operator. Invalidate runs last, once all bindings are in place.
        /// </summary>
        public RulerMeasurementView(SingleRulerMeasurementViewModel vm)
        {
            viewModel = vm;
            BuildLayout();
            BindViewModel();
            viewModel.Invalidate();
        }

        private void BuildLayout()
        {
            ThemedView topContainer, middleContainer;

            // The significant-figure count is passed as a delegate rather than a number, so the
            // format can read viewModel.SignificantFigures each time it is used instead of fixing
            // it at construction.
            significantFiguresFormat = NumberFormatSignificantFigures.CreateSignificantFigures(GetSignificantFigures, localizer.GetString("CommonTerms.--.--"));

            // Both range inputs share this format, which always uses 3 decimal places.
            decimalPlacesFormat = NumberFormatSiDecimalPlaces.CreateSiDecimalPlaces(() => 3, localizer.GetString("CommonTerms.--.--"));

            // No second item is given, so this pins the row to an absolute height, 0 until
            // IsActive is set.
            heightConstraint = NSLayoutConstraint.Create(this, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 0);

            colorIndicator = new NSView
            {
                WantsLayer = true
            };

            // Edits viewModel.First within viewModel.Range. firstPlaceholder is laid over the same
            // frame, and FormatMeasurement shows one or the other.
            firstInput = new RangeInputView<SingleRulerMeasurementViewModel>(viewModel, vm => vm.First, vm => vm.Range, decimalPlacesFormat, null)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                IsEnabled = true,
                IsPopupEnabled = true,
                IsBordered = false,
                HasBackground = false,
                TextAlignment = NSTextAlignment.Left
            };

            firstPlaceholder = new ThemedTextField2
            {
                Enabled = false,
                Editable = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left
            };
            // Left empty here; the BindViewModel binding fills in the placeholder text.
            firstPlaceholder.StringValue = "";

            // Same setup as firstInput, but bound to viewModel.Second and centred in the
            // container, not left-aligned.
            secondInput = new RangeInputView<SingleRulerMeasurementViewModel>(viewModel, vm => vm.Second, vm => vm.Range, decimalPlacesFormat, null)
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                IsEnabled = true,
                IsPopupEnabled = true,
                IsBordered = false,
                HasBackground = false,
                TextAlignment = NSTextAlignment.Left
            };

            secondPlaceholder = new ThemedTextField2
            {
                Enabled = false,
                Editable = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left
            };
            secondPlaceholder.StringValue = "";

            differenceLabel = new ThemedTextField2
            {
                Enabled = false,
                Editable = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left
            };

            // A 1-point border or a title would crowd the icon that SetLockIcon sets, so both are
            // cleared.
            lockButton = new ThemedButton3
            {
                BorderWidth = 0,
                RoundedCornerRadius = (nfloat)IndicatorStyle.CornerRadiusSmall,
                Title = "",
                ImageSize = new CGSize(ConstantTable.c(19), ConstantTable.c(19))
            };

            topContainer = new ThemedView
            {
                BorderTheme = ThemeArgs.LighterBorderC,
                BorderWidth = 1
            };

            middleContainer = new ThemedView
            {
                BorderTheme = ThemeArgs.LighterBorderC,
                BorderWidth = 1
            };

            // lockButton is cast to NSView only to match the AddSubview signature. middleContainer
            // is added last, so AppKit draws it above its siblings in topContainer.
            AddSubview(colorIndicator);
            AddSubview((NSView)lockButton);
            AddSubview(topContainer);
            topContainer.AddSubview(firstInput);
            topContainer.AddSubview(firstPlaceholder);
            topContainer.AddSubview(secondInput);
            topContainer.AddSubview(secondPlaceholder);
            topContainer.AddSubview(differenceLabel);
            topContainer.AddSubview(middleContainer);

            // Constraints on these views are ignored while autoresizing masks are turned into
            // constraints. Only direct subviews are reached here, so topContainer's children need
            // the loop below.
            for (var i = 0; i < Subviews.Length; i++)
            {
                Subviews[i].TranslatesAutoresizingMaskIntoConstraints = false;
            }

            for (var i = 0; i < topContainer.Subviews.Length; i++)
            {
                topContainer.Subviews[i].TranslatesAutoresizingMaskIntoConstraints = false;
            }

            // Three columns sit inside topContainer. firstInput and firstPlaceholder fill the
            // left, secondInput and secondPlaceholder share the centre, and differenceLabel fills
            // the right. All five share one width ratio. middleContainer takes secondInput's
            // horizontal edges at full height, so its border frames the middle column.
            topContainer.AddConstraints(new[]
            {
            NSLayoutConstraint.Create(firstInput, NSLayoutAttribute.Top, NSLayoutRelation.Equal, topContainer, NSLayoutAttribute.Top, 1, 0),
            NSLayoutConstraint.Create(firstInput, NSLayoutAttribute.Left, NSLayoutRelation.Equal, topContainer, NSLayoutAttribute.Left, 1, 0),
            NSLayoutConstraint.Create(firstInput, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, topContainer, NSLayoutAttribute.Bottom, 1, 0),
            NSLayoutConstraint.Create(firstPlaceholder, NSLayoutAttribute.Top, NSLayoutRelation.Equal, topContainer, NSLayoutAttribute.Top, 1, 0),
            NSLayoutConstraint.Create(firstPlaceholder, NSLayoutAttribute.Left, NSLayoutRelation.Equal, topContainer, NSLayoutAttribute.Left, 1, 0),
            NSLayoutConstraint.Create(firstPlaceholder, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, topContainer, NSLayoutAttribute.Bottom, 1, 0),
            NSLayoutConstraint.Create(secondInput, NSLayoutAttribute.Top, NSLayoutRelation.Equal, topContainer, NSLayoutAttribute.Top, 1, 0),
            NSLayoutConstraint.Create(secondInput, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, topContainer, NSLayoutAttribute.Bottom, 1, 0),
            NSLayoutConstraint.Create(secondInput, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, topContainer, NSLayoutAttribute.CenterX, 1, 0),
            NSLayoutConstraint.Create(secondPlaceholder, NSLayoutAttribute.Top, NSLayoutRelation.Equal, topContainer, NSLayoutAttribute.Top, 1, 0),
            NSLayoutConstraint.Create(secondPlaceholder, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, topContainer, NSLayoutAttribute.Bottom, 1, 0),
            NSLayoutConstraint.Create(secondPlaceholder, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, topContainer, NSLayoutAttribute.CenterX, 1, 0),
            NSLayoutConstraint.Create(differenceLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, topContainer, NSLayoutAttribute.Top, 1, 0),
            NSLayoutConstraint.Create(differenceLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, topContainer, NSLayoutAttribute.Right, 1, 0),
            NSLayoutConstraint.Create(differenceLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, topContainer, NSLayoutAttribute.Bottom, 1, 0),
            NSLayoutConstraint.Create(firstInput, NSLayoutAttribute.Width, NSLayoutRelation.Equal, topContainer,
                NSLayoutAttribute.Width, (nfloat)ConstantTable.d(11), 0),
            NSLayoutConstraint.Create(secondInput, NSLayoutAttribute.Width, NSLayoutRelation.Equal, topContainer,
                NSLayoutAttribute.Width, (nfloat)ConstantTable.d(11), 0),
            NSLayoutConstraint.Create(firstPlaceholder, NSLayoutAttribute.Width, NSLayoutRelation.Equal, topContainer,
                NSLayoutAttribute.Width, (nfloat)ConstantTable.d(11), 0),
            NSLayoutConstraint.Create(secondPlaceholder, NSLayoutAttribute.Width, NSLayoutRelation.Equal, topContainer,
                NSLayoutAttribute.Width, (nfloat)ConstantTable.d(11), 0),
            NSLayoutConstraint.Create(differenceLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, topContainer,
                NSLayoutAttribute.Width, (nfloat)ConstantTable.d(11), 0),
            NSLayoutConstraint.Create(middleContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, topContainer,
                NSLayoutAttribute.Top, 1, 0),
            NSLayoutConstraint.Create(middleContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, secondInput,
                NSLayoutAttribute.Left, 1, 0),
            NSLayoutConstraint.Create(middleContainer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, secondInput,
                NSLayoutAttribute.Right, 1, 0),
            NSLayoutConstraint.Create(middleContainer, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, topContainer,
                NSLayoutAttribute.Bottom, 1, 0)
        });

            // topContainer fills the row from 15 points inside the left edge to a table-derived
            // right offset. The lock button is 18 points wide at the right edge, and the swatch is
            // a 10×10 square centred vertically. The height constraint is added here, to the view
            // itself.
            AddConstraints(new[]
            {
            NSLayoutConstraint.Create(colorIndicator, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterY,
                1, 0),
            NSLayoutConstraint.Create(colorIndicator, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this,
                NSLayoutAttribute.Left, 1, ConstantTable.c(43)),
            NSLayoutConstraint.Create(colorIndicator, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 10),
            NSLayoutConstraint.Create(colorIndicator, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 10),
            NSLayoutConstraint.Create(topContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this,
                NSLayoutAttribute.Top, 1, 0),
            NSLayoutConstraint.Create(topContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this,
                NSLayoutAttribute.Left, 1, 15),
            NSLayoutConstraint.Create(topContainer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this,
                NSLayoutAttribute.Right, 1, ConstantTable.a(140)),
            NSLayoutConstraint.Create(topContainer, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this,
                NSLayoutAttribute.Bottom, 1, 0),
            NSLayoutConstraint.Create(lockButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this,
                NSLayoutAttribute.Top, 1, 0),
            NSLayoutConstraint.Create(lockButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this,
                NSLayoutAttribute.Right, 1, -1),
            NSLayoutConstraint.Create(lockButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this,
                NSLayoutAttribute.Bottom, 1, 0),
            NSLayoutConstraint.Create(lockButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 18),
            heightConstraint
        });
        }

        /// <summary>
        /// Formatter for both range inputs. Whichever input triggers it, it updates the placeholder
        /// and enabled state of both input pairs before formatting args[0].
        /// </summary>
        public string FormatMeasurement(object[] args)
        {
            // With no value, the input is disabled and its placeholder shown on top. With a value,
            // the placeholder is hidden and editing is allowed.
            if (viewModel.First != null)
            {
                ((NSView)firstPlaceholder!).Hidden = true;
                firstInput!.IsEnabled = true;
            }
            else
            {
                ((NSView)firstPlaceholder!).Hidden = false;
                firstInput!.IsEnabled = false;
            }

            if (viewModel.Second != null)
            {
                ((NSView)secondPlaceholder!).Hidden = true;
                secondInput!.IsEnabled = true;
            }
            else
            {
                ((NSView)secondPlaceholder!).Hidden = false;
                secondInput!.IsEnabled = false;
            }

            // Null when args[0] is null or not an EngineeringNumber; both cases fall through to
            // the placeholder key.
            var engineeringNumber = args[0] as EngineeringNumber;

            // Invalid numbers get the placeholder key too, so a value can be present and still
            // show the dash text.
            if (engineeringNumber != null && engineeringNumber.IsValid)
            {
                return significantFiguresFormat.GetFormattedResourceString(engineeringNumber);
            }

            return "CommonTerms.--.--";
        }

        /// <summary>
        /// Each registration's disposable goes into disposables. The text bindings name the
        /// view-model properties they depend on, and the AttachMethodUp calls tie a property to a
        /// setter method.
        /// </summary>
        private void BindViewModel()
        {
            disposables.Add(
                firstInput!.Localize(() => firstInput.DisplayText, viewModel,
                                new Expression<Func<object>>[] { () => viewModel.First }, FormatMeasurement));
            disposables.Add(
                secondInput!.Localize(() => secondInput.DisplayText, viewModel,
                                new Expression<Func<object>>[] { () => viewModel.Second }, FormatMeasurement));
            // The placeholders bind directly to a fixed resource key, with no view-model input.
            disposables.Add(firstPlaceholder!.Localize(() => firstPlaceholder.StringValue, "CommonTerms.--.--"));
            disposables.Add(secondPlaceholder!.Localize(() => secondPlaceholder.StringValue, "CommonTerms.--.--"));
            // FormatDifference also reads AreBothActive, although only Diff is listed as the
            // binding's input.
            disposables.Add(differenceLabel!.Localize(() => differenceLabel.StringValue, viewModel,
                                new Expression<Func<object>>[] { () => viewModel.Diff }, FormatDifference));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.Color, SetColor));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.AreBothActive, SetLockEnabled));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsLocked, SetLockIcon));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsActive, SetActiveHeight));
            // Subscribed by hand rather than through disposables, which is why Dispose removes it
            // separately.
            lockButton!.Clicked += OnLockClicked;
        }

        /// <summary>
        /// Passes null as the command parameter; the lock state itself changes only through
        /// IsLocked in the view model.
        /// </summary>
        void OnLockClicked(object? sender, EventArgs e)
        {
            viewModel.LockCommand.Execute(null);
        }

        /// <summary>
        /// Returns the placeholder key when Diff is missing or when the two markers are not both
        /// active. For example, a Diff of 2 ms with AreBothActive false still shows the
        /// placeholder.
        /// </summary>
        private string FormatDifference(object[] args)
        {
            var mirrorPos = args[0] as EngineeringNumber;
            string mirror;

            if (mirrorPos != null)
            {
                mirror = mirrorPos.ToResourceString();
            }
            else
            {
                mirror = "CommonTerms.--.--";
            }

            if (!viewModel.AreBothActive)
            {
                return "CommonTerms.--.--";
            }

            return mirror;
        }

        /// <summary>
        /// The disposables and the Clicked handler are released only on an explicit dispose, not
        /// from the finalizer path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables.Dispose();
                lockButton!.Clicked -= OnLockClicked;
            }
            base.Dispose(disposing);
        }

        private int GetSignificantFigures()
        {
            return viewModel.SignificantFigures;
        }

        /// <summary>
        /// Scales each 0–255 channel to the 0–1 range CGColor expects. For example, R = 255 becomes
        /// 1.0 and G = 128 becomes about 0.502.
        /// </summary>
        private void SetColor(Color x)
        {
            float red = (float)x.R / 255,
                green = (float)x.G / 255,
                blue = (float)x.B / 255,
                alpha = (float)x.A / 255;

            // The layer exists because colorIndicator was created with WantsLayer = true.
            colorIndicator!.Layer.BackgroundColor = new CGColor(red, green, blue, alpha);
        }

        /// <summary>
        /// The lock button can be clicked only while both markers are active, matching the
        /// condition under which FormatDifference shows a value.
        /// </summary>
        private void SetLockEnabled(bool x)
        {
            ((NSControl)lockButton!).Enabled = x;
        }

        /// <summary>
        /// Runs through the IsLocked binding, once when bound and again whenever the view model
        /// reports a change.
        /// </summary>
        private void SetLockIcon(bool x)
        {
            // IconName holds an image resource key, not display text; the icon shows the current
            // lock state.
            lockButton!.IconName = x ? "IconsImages.General_Lock_alpha_64x64" : "IconsImages.General_Unlock_alpha_64x64";
        }

        /// <summary>
        /// An inactive row has zero height, which collapses it in its parent. An active row is 20
        /// points tall.
        /// </summary>
        private void SetActiveHeight(bool x)
        {
            heightConstraint!.Constant = x ? 20 : 0;
        }
    }
}
