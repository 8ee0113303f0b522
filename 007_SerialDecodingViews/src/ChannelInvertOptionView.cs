/*
 * Builds an AppKit panel that shows a localized heading above a two-choice button row for
 * switching channel inversion off or on, driven by a ChannelInvertOptionViewModel. The constructor
 * creates the subviews and Auto Layout constraints, then binds the heading text and both choices
 * to the view model, and only then calls Invalidate on the model. The button row and every
 * subscription go into one CompositeDisposable, which is released when the view is disposed.
 * IsVisible hides or shows only the heading; the button row stays on screen.
 */
using System;
using AppKit;
using CoreAnimation;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels;
using Velbebex.ViewModels.ChannelOptions;
using System.Reactive.Disposables;
using Velbebex.Measurements;
using Velbebex.MVVM;

namespace SerialDecodingViews
{
    public class ChannelInvertOptionView : NSView
    {
        //fields

        private readonly ChannelInvertOptionViewModel transformationModel;
        /// <summary>
        /// Collects the button row and all binding subscriptions so Dispose can release them in one
        /// call.
        /// </summary>
        private readonly CompositeDisposable liveContent = new CompositeDisposable();

        private ThemedTextField2 heading;
        private BoundView<ChannelInvertOptionViewModel> comboButton;
        /// <summary>
        /// Fixed height for the button row, applied as a height constraint in CreateGui.
        /// </summary>
        private nfloat comboHeight = (nfloat)ConstantTable.c(21);


        public ChannelInvertOptionView(ChannelInvertOptionViewModel transformationModel)
        {
            this.transformationModel = transformationModel;

            // CreateGui must run before BindGui, because BindGui uses heading and comboButton,
            // which are null until created here; Invalidate runs only after the bindings exist.
            CreateGui();
            BindGui();
            transformationModel.Invalidate();
        }


        private void CreateGui()
        {
            // Holds the heading in a fixed-height box: the heading is pinned to the box's left and
            // bottom, while its top and right use inequalities, so shorter text sits at the
            // bottom-left of the box.
            NSView paddingView = new NSView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
            };

            heading = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFontMedium,
            };

            paddingView.AddSubview(this.heading);

            comboButton = new BoundView<ChannelInvertOptionViewModel>(this.transformationModel, default(BindingMode), 3);
            liveContent.Add(comboButton);

            AddSubview(this.comboButton);
            AddSubview(paddingView);

            paddingView.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(heading, NSLayoutAttribute.Left, NSLayoutRelation.Equal, paddingView, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(heading, NSLayoutAttribute.Top, NSLayoutRelation.GreaterThanOrEqual, paddingView, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(heading, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, paddingView, NSLayoutAttribute.Bottom, 1.0f, 0.0f),
                NSLayoutConstraint.Create(heading, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, paddingView, NSLayoutAttribute.Right, 1.0f, 0.0f)
            });

            // Stacks the views vertically: the heading box at the top, full width, with height
            // ConstantTable.a(19); the button row 5 points below it, full width, fixed at
            // comboHeight and pinned to this view's bottom, so this view's height is the sum of
            // both heights plus 5.
            AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(paddingView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(paddingView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(paddingView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0.0f),
                NSLayoutConstraint.Create(paddingView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, ConstantTable.a(19)),
                NSLayoutConstraint.Create(comboButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, paddingView, NSLayoutAttribute.Bottom, 1.0f, 5.0f),
                NSLayoutConstraint.Create(comboButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(comboButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0.0f),
                NSLayoutConstraint.Create(comboButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, 0.0f),
                NSLayoutConstraint.Create(comboButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, comboHeight)
            });

        }

        private void BindGui()
        {
            liveContent.Add(this.heading.Localize("Toolbars.ChannelInvertOptionLabel"));
            // The Off choice is added first and tied to IsNotInverted, then On is tied to
            // IsInverted; both returned items get centered text.
            comboButton.Bind(
                    this.transformationModel.Off,
                    vm => vm.IsNotInverted,
                    "CommonTerms.Off", null, null, null, true, true, false, -1, -1
                ).TextAlignment = NSTextAlignment.Center;
            comboButton.Bind(
                    this.transformationModel.On,
                    vm => vm.IsInverted,
                    "CommonTerms.On", null, null, null, true, false, true, -1, -1
                ).TextAlignment = NSTextAlignment.Center;

            // Observes IsAvailable and forwards each value to OnIsAvailableChanged; the returned
            // subscription is kept in liveContent so it ends on dispose.
            liveContent.Add(this.transformationModel.AttachMethodUp(() => transformationModel.IsAvailable, OnIsAvailableChanged));
        }

        private void OnIsAvailableChanged(bool isAvailable)
        {
            // Enables or disables the whole button row together, not each choice separately.
            this.comboButton.IsActive = isAvailable;
        }

        /// <summary>
        /// Backing field for IsVisible; it starts true, matching the heading, which is created
        /// visible.
        /// </summary>
        bool isPrimary = true;
        public bool IsVisible
        {
            get { return isPrimary; }
            set
            {
                // Only a real change touches the heading, so setting the current value again does
                // nothing.
                if (isPrimary != value)
                {
                    isPrimary = value;

                    this.heading.Hidden = !isPrimary ? true : false;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only on an explicit dispose, while the base class is
            // always called.
            if (disposing)
            {
                liveContent.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
