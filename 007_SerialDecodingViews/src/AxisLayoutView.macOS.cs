/*
 * Builds a macOS panel section that shows a title label above two side-by-side buttons and
 * connects those buttons to commands on an AxisLayoutViewModel. The constructor creates the
 * subviews and their constraints, then attaches localized text and command bindings, and only then
 * calls Invalidate on the view model. All subviews and bindings go into one CompositeDisposable,
 * which is disposed together with the view.
 */
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.ViewModels.Viewports.ViewsOptionsPanel;
using Velbebex.MVVM.Cocoa;
using Velbebex.Helpers;
using Velbebex.Helpers.Reactive;

namespace SerialDecodingViews
{
    public class AxisLayoutView : NSView
    {
        #region Public Methods

        public AxisLayoutView(AxisLayoutViewModel axisLayoutViewModel)
        {
            this.axisLayoutViewModel = axisLayoutViewModel;
            // AddViews must run before BindBindings, because the bindings use the fields that
            // AddViews assigns and would otherwise find them null. Invalidate comes last, once the
            // buttons are already bound.
            AddViews();
            BindBindings();
            axisLayoutViewModel.Invalidate();
        }

        #endregion

        #region Non-public Methods

        private void AddViews()
        {
            // Lets the parent place this view with Auto Layout constraints rather than an
            // autoresizing mask.
            TranslatesAutoresizingMaskIntoConstraints = false;

            ResetButton = new ThemedButton3
            {
                TranslatesAutoresizingMaskIntoConstraints = false, 
                Font = AppFonts.SystemFont,
            };

            AutoArrangeButton = new ThemedButton3
            {
                TranslatesAutoresizingMaskIntoConstraints = false, 
                Font = AppFonts.SystemFont,
            };

            disposable.Add(AutoArrangeButton);

            // This is only the initial text; BindBindings later attaches a localization key to the
            // same field.
            const string title = "Layout";
            titleTextField = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false, 
                Enabled = true,
                Editable = false, 
                Bezeled = false, 
                Bordered = false, 
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFont, 
                StringValue = title,
            };

            disposable.Add(titleTextField);

            AddSubview(AutoArrangeButton);
            AddSubview(titleTextField);
            AddSubview(ResetButton);

            disposable.Add(ResetButton);

            // Runs after all three AddSubview calls, since AppKit needs each constrained view to
            // share a common ancestor with this view.
            AddConstraints();
        }

        private void AddConstraints()
        {
            // The title spans the full width at the top and is 60 high. Each button is 28 high,
            // sits LeadingInset below the title and is pinned to the bottom, so the section's
            // height works out to 60 + LeadingInset + 28. The buttons split the width at CenterX
            // with a 10-point gap; at a width of 300, AutoArrange spans 0–145 and Reset spans
            // 155–300.
            AddConstraints(
                new[]
                {

                    NSLayoutConstraint.Create(titleTextField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this,
                        NSLayoutAttribute.Top, 1, 0),
                    NSLayoutConstraint.Create(titleTextField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this,
                        NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(titleTextField, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this,
                        NSLayoutAttribute.Right, 1, 0),
                    NSLayoutConstraint.Create(titleTextField, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 60),

                    NSLayoutConstraint.Create(AutoArrangeButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, titleTextField,
                        NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                    NSLayoutConstraint.Create(AutoArrangeButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this,
                        NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(AutoArrangeButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this,
                        NSLayoutAttribute.CenterX, 1, -5),
                    NSLayoutConstraint.Create(AutoArrangeButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this,
                        NSLayoutAttribute.Bottom, 1, 0),
                    NSLayoutConstraint.Create(AutoArrangeButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 28),

                    NSLayoutConstraint.Create(ResetButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, titleTextField,
                        NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
                    NSLayoutConstraint.Create(ResetButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this,
                        NSLayoutAttribute.CenterX, 1, 5),
                    NSLayoutConstraint.Create(ResetButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this,
                        NSLayoutAttribute.Right, 1, 0),
                    NSLayoutConstraint.Create(ResetButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this,
                        NSLayoutAttribute.Bottom, 1, 0),
                    NSLayoutConstraint.Create(ResetButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 28),
                });
        }

        private void BindBindings()
        {
            disposable.Add(titleTextField.Localize("Viewports.AxisLayoutSection"));
            disposable.Add(AutoArrangeButton.Localize("Viewports.AutoArrange"));
            disposable.Add(ResetButton.Localize("Viewports.Reset"));

            // Each BindCommand result is kept in the composite so the click-to-command link is
            // released when the view is disposed.
            disposable.Add(CommandBindingExtensions.BindCommand(AutoArrangeButton, axisLayoutViewModel.AutoArrange));
            disposable.Add(CommandBindingExtensions.BindCommand(ResetButton, axisLayoutViewModel.Reset));
        }

        /// <summary>
        /// The composite is disposed only on the explicit disposing path, which releases every
        /// binding and subview it holds; base.Dispose always runs afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposable.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Non-public members

        private readonly AxisLayoutViewModel axisLayoutViewModel;
        /// <summary>
        /// Owns every subscription and subview created in AddViews and BindBindings, so one Dispose
        /// call tears them all down.
        /// </summary>
        private readonly CompositeDisposable disposable = new CompositeDisposable();
        private ThemedTextField2 titleTextField;
        private ThemedButton3 ResetButton;
        private ThemedButton3 AutoArrangeButton;

        #endregion
    }

    /// <summary>
    /// Closes RequestRegister over MemberHeaderView and adds no members of its own.
    /// </summary>
    internal sealed class AxisLayoutRequestRegister : RequestRegister<MemberHeaderView>
    {
    }
}
