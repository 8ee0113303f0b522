/*
 * Shows a vertical stack of three read-only rows (bin width, collection time and time gate) for a
 * spectrum settings view model, each with a localized label on the left and a value on the right.
 * The constructor first builds the rows, which create the value fields the change handlers write
 * to, and then binds the view model; reversing that order would make the handlers hit null fields.
 * Each bound property pushes a localized string or a visibility flag into the matching control.
 * Every binding, localization handle and child control goes into one shared disposable collection,
 * which is released when the view is disposed.
 */
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Spectrum.Options;

namespace SerialDecodingViews
{
    public class SpectrumCurrentSettingsInfoView : NSStackView
    {
        /// <summary>
        /// Resolved once per view from the container by the given name. It turns the resource
        /// strings built from engineering numbers into display text.
        /// </summary>
        private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");
        /// <summary>
        /// Collects every subscription, localization binding and child field created by this view,
        /// so that one Dispose call in Dispose(true) releases all of them.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        private readonly SpectrumCurrentSettingsInfoViewModel viewModel;
        /// <summary>
        /// These fields stay null until the Create*Row methods run inside BuildLayout. The change
        /// handlers dereference them without checks.
        /// </summary>
        private ThemedTextField binWidthValue;
        private ThemedTextField collectionTimeValue;
        private ThemedTextField timeGateValue;
        private InfoPopoverButton collectionTimeWarningButton;
        /// <summary>
        /// Kept as a field so the whole row, with its label and info button, can be hidden at once
        /// rather than each control separately.
        /// </summary>
        private NSView timeGateRow;


        /// <summary>
        /// BuildLayout must come before BindViewModel, because binding immediately invokes the
        /// handlers that write into the fields the layout creates.
        /// </summary>
        public SpectrumCurrentSettingsInfoView(SpectrumCurrentSettingsInfoViewModel binding)
        {
            viewModel = binding;
            BuildLayout();
            BindViewModel();
        }


        private void BuildLayout()
        {
            // Lets the parent place this view with Auto Layout constraints instead of a frame
            // translated from its autoresizing mask.
            TranslatesAutoresizingMaskIntoConstraints = false;

            // With this set, a hidden arranged row is removed from the arrangement, so hiding the
            // time gate row leaves no empty gap or extra spacing.
            DetachesHiddenViews = true;
            Spacing = SpacingMetrics.TrailingInset;
            Orientation = NSUserInterfaceLayoutOrientation.Vertical;

            var binWidthRow = CreateBinWidthRow();
            var collectionTimeRow = CreateCollectionTimeRow();
            timeGateRow = CreateTimeGateRow();

            AddArrangedSubview(binWidthRow);
            AddArrangedSubview(collectionTimeRow);
            AddArrangedSubview(timeGateRow);

            // Pinning every row to both edges gives all rows the stack's full width, so each value
            // field ends at the same right edge.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(binWidthRow, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(binWidthRow, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),

                NSLayoutConstraint.Create(collectionTimeRow, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(collectionTimeRow, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),

                NSLayoutConstraint.Create(timeGateRow, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(timeGateRow, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
            });
        }

        private NSView CreateBinWidthRow()
        {
            var view = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };

            var label = new ThemedTextField();
            // Localize returns a disposable binding that keeps the label text current. It is
            // stored so the binding is released along with the view.
            disposables.Add(label.Localize("Spectrum.BinWidth"));
            disposables.Add(label);

            binWidthValue = new ThemedTextField();
            disposables.Add(binWidthValue);

            view.AddSubview(label);
            view.AddSubview(binWidthValue);

            // The label and value are both pinned to the top and bottom of the row and fixed at 19
            // points, so the row is 19 points tall. The inequality pair keeps the label left of
            // the value while the gap between them grows with the width.
            view.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, view, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, view, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, binWidthValue, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, view, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 19),

                NSLayoutConstraint.Create(binWidthValue, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, label, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(binWidthValue, NSLayoutAttribute.Top, NSLayoutRelation.Equal, view, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(binWidthValue, NSLayoutAttribute.Right, NSLayoutRelation.Equal, view, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(binWidthValue, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, view, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(binWidthValue, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 19),
            });

            return view;
        }

        private NSView CreateCollectionTimeRow()
        {
            var view = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };

            var label = new ThemedTextField();
            disposables.Add(label.Localize("Spectrum.CollectionTime"));
            disposables.Add(label);

            collectionTimeValue = new ThemedTextField();
            disposables.Add(collectionTimeValue);

            // Starts visible but is hidden or shown by the warning handler at bind time, and again
            // on each change.
            collectionTimeWarningButton = new InfoPopoverButton("Spectrum.CollectionTimeWarningInfo", "IconsImages.General_InfoButton_alpha_40x40");
            collectionTimeWarningButton.TranslatesAutoresizingMaskIntoConstraints = false;
            disposables.Add(collectionTimeWarningButton);

            // A horizontal inner stack that detaches hidden views, so when the warning button is
            // hidden the value field alone moves to the row's right edge.
            var stack = new NSStackView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Orientation = NSUserInterfaceLayoutOrientation.Horizontal,
                DetachesHiddenViews = true,
                Spacing = SpacingMetrics.LeadingInset,
            };

            stack.AddArrangedSubview(collectionTimeValue);
            stack.AddArrangedSubview(collectionTimeWarningButton);

            // The inner stack is 22 points tall. The 19-point value field is aligned to its
            // bottom, leaving 3 points above it, while the button fills the full 22 points.
            stack.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(stack, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),

                NSLayoutConstraint.Create(collectionTimeValue, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, stack, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(collectionTimeValue, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 19),

                NSLayoutConstraint.Create(collectionTimeWarningButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, stack, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(collectionTimeWarningButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, stack, NSLayoutAttribute.Bottom, 1, 0),
            });

            view.AddSubview(label);
            view.AddSubview(stack);

            // The label has no top constraint, only a bottom one, so in the 22-point row set by
            // the inner stack it lines up on the bottom with the value text.
            view.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, view, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, stack, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, view, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 19),

                NSLayoutConstraint.Create(stack, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, label, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(stack, NSLayoutAttribute.Top, NSLayoutRelation.Equal, view, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(stack, NSLayoutAttribute.Right, NSLayoutRelation.Equal, view, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(stack, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, view, NSLayoutAttribute.Bottom, 1, 0),
            });

            return view;
        }

        private NSView CreateTimeGateRow()
        {
            var view = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };

            var label = new ThemedTextField();
            disposables.Add(label.Localize("Spectrum.TimeGate"));
            disposables.Add(label);

            timeGateValue = new ThemedTextField();
            disposables.Add(timeGateValue);

            // Held only in a local because the button is never toggled on its own. It disappears
            // with the row when the time gate is not visible.
            var infoButton = new InfoPopoverButton("Spectrum.TimeGateInfo", "IconsImages.General_InfoButton_alpha_40x40");

            infoButton.TranslatesAutoresizingMaskIntoConstraints = false;
            disposables.Add(infoButton);

            view.AddSubview(label);
            view.AddSubview(timeGateValue);
            view.AddSubview(infoButton);

            // The row is fixed at 22 points while the label and value are 19 points and aligned to
            // the bottom. The negative constant ends the value field LeadingInset points to the
            // left of the info button, which is pinned to the row's right edge.
            view.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),

                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, view, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, timeGateValue, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, view, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 19),

                NSLayoutConstraint.Create(timeGateValue, NSLayoutAttribute.Left, NSLayoutRelation.GreaterThanOrEqual, label, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(timeGateValue, NSLayoutAttribute.Right, NSLayoutRelation.Equal, infoButton, NSLayoutAttribute.Left, 1, -SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(timeGateValue, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, view, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(timeGateValue, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 19),

                NSLayoutConstraint.Create(infoButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, view, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(infoButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, view, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(infoButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, view, NSLayoutAttribute.Bottom, 1, 0),
            });

            return view;
        }

        /// <summary>
        /// Each subscription is stored for disposal. The explicit calls afterwards fill every
        /// control from the view model's current values, so the view is correct before any change
        /// is raised.
        /// </summary>
        private void BindViewModel()
        {
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.BinWidth, OnBinWidthChanged));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.CollectionTime, OnCollectionTimeChanged));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.TimeGate, OnTimeGateChanged));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsCollectionTimeWarningRequired, OnCollectionTimeWarningRequiredChanged));
            disposables.Add(viewModel.AttachMethodUp(() => viewModel.IsTimeGateVisible, OnTimeGateVisibleChanged));

            OnBinWidthChanged(viewModel.BinWidth);
            OnCollectionTimeChanged(viewModel.CollectionTime);
            OnTimeGateChanged(viewModel.TimeGate);
            OnTimeGateVisibleChanged(viewModel.IsTimeGateVisible);
            OnCollectionTimeWarningRequiredChanged(viewModel.IsCollectionTimeWarningRequired);
        }

        /// <summary>
        /// The value's colour and the button's visibility always change together. The value turns
        /// to the error colour and the button appears only while a warning is required. Otherwise
        /// the value uses the disabled colour.
        /// </summary>
        private void OnCollectionTimeWarningRequiredChanged(bool isWarningRequired)
        {
            collectionTimeWarningButton.Hidden = !isWarningRequired;
            collectionTimeValue.TextTheme = isWarningRequired ? ThemeArgs.StatusThemeColourError : ThemeArgs.StatusThemeColourDisabled;
        }

        /// <summary>
        /// Managed resources are released only when disposing is true. On the finalizer path the
        /// shared collection is left untouched, and the base dispose still runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                disposables.Dispose();

            base.Dispose(disposing);
        }

        /// <summary>
        /// The engineering number is first turned into a resource string, then passed through the
        /// localizer to produce the text shown. The other two value handlers follow the same two
        /// steps.
        /// </summary>
        private void OnBinWidthChanged(Velbebex.Common.Types.Engineering.EngineeringNumber binWidth)
        {
            binWidthValue.StringValue = localizer.GetString(binWidth.ToResourceString());
        }

        private void OnCollectionTimeChanged(Velbebex.Common.Types.Engineering.EngineeringNumber collectionTime)
        {
            collectionTimeValue.StringValue = localizer.GetString(collectionTime.ToResourceString());
        }

        private void OnTimeGateChanged(Velbebex.Common.Types.Engineering.EngineeringNumber timeGate)
        {
            timeGateValue.StringValue = localizer.GetString(timeGate.ToResourceString());
        }

        /// <summary>
        /// Because the outer stack detaches hidden views, hiding this row also removes its spacing,
        /// and the stack shrinks to two rows.
        /// </summary>
        private void OnTimeGateVisibleChanged(bool isVisible)
        {
            timeGateRow.Hidden = !isVisible;
        }
    }
}
