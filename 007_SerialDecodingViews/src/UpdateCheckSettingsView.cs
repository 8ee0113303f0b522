/*
 * Builds a settings panel with two stacked sections, each made of a medium-weight localized title
 * row above a row of Off and On buttons bound to the view model. The constructor stores the view
 * model, builds both sections through InitializeLayout, and only then calls Invalidate on the view
 * model. Auto Layout anchors chain the sections from top to bottom, and the last button row is
 * pinned to this view's bottom edge, so the view's height follows its content. Created subviews
 * and localization subscriptions are gathered in one CompositeDisposable, which Dispose releases.
 */
using AppKit;
using CoreGraphics;
using CoreImage;
using Foundation;
using System;
using Velbebex.ViewModels.Settings;
using Velbebex.MVVM.Cocoa;
using System.Reactive.Disposables;

namespace SerialDecodingViews
{
    public class UpdateCheckSettingsView : NSView
    {
        #region Fields

        /// <summary>
        /// Fixed height, in points, of each section's title container.
        /// </summary>
        private const int TitleHeight = 15;

        /// <summary>
        /// Vertical gap between a title container and the button row beneath it.
        /// </summary>
        private const int Padding = 5;

        /// <summary>
        /// Gap between the first section's buttons and the second section's title, so the second
        /// title starts 15 points below the auto update buttons.
        /// </summary>
        private const int SectionSpacing = 15;

        /// <summary>
        /// Holds the subviews and the Localize subscriptions, so that a single Dispose call in
        /// Dispose(bool) releases all of them together.
        /// </summary>
        private CompositeDisposable disposable = new CompositeDisposable();

        private SettingsUpdateCheckViewModel viewModel;

        private ThemedTextField2 updateCheckFrequencyTitleTextField;

        private BoundView<SettingsUpdateCheckViewModel> autoUpdateButtonsView;

        private ThemedTextField2 earlyAccessTitleTextField;

        private BoundView<SettingsUpdateCheckViewModel> earlyAccessButtonsView;

        #endregion

        #region Ctor

        public UpdateCheckSettingsView(SettingsUpdateCheckViewModel viewModel)
        {
            this.viewModel = viewModel;
            InitializeLayout();
            // Called after InitializeLayout, so the bindings made while building the sections
            // already exist when the view model is invalidated.
            viewModel.Invalidate();
        }

        #endregion

        #region Methods

        private void InitializeLayout()
        {
            NSView updateCheckFrequencyContainer = BuildUpdateCheckContainer();
            NSView earlyAccessContainer = BuildEarlyAccessContainer();

            // Both Build methods must run first, because they assign the button view fields used
            // here and add every view to this view. Constraints between views need a common
            // ancestor. Total height works out to 15 + 5 + first buttons + 15 + 15 + 5 + second
            // buttons.
            AddConstraints(new[]
            {
                // UpdateFrequencyContainer
                updateCheckFrequencyContainer.LeftAnchor.ConstraintEqualTo(LeftAnchor),
                updateCheckFrequencyContainer.RightAnchor.ConstraintEqualTo(RightAnchor),
                updateCheckFrequencyContainer.TopAnchor.ConstraintEqualTo(TopAnchor),
                updateCheckFrequencyContainer.HeightAnchor.ConstraintEqualTo((nfloat)TitleHeight),

                // Auto update buttons
                autoUpdateButtonsView.TopAnchor.ConstraintEqualTo(updateCheckFrequencyContainer.BottomAnchor, (nfloat)Padding),
                autoUpdateButtonsView.LeftAnchor.ConstraintEqualTo(LeftAnchor),
                autoUpdateButtonsView.RightAnchor.ConstraintEqualTo(RightAnchor),

                // EarlyAccessContainer
                earlyAccessContainer.LeftAnchor.ConstraintEqualTo(LeftAnchor),
                earlyAccessContainer.RightAnchor.ConstraintEqualTo(RightAnchor),
                earlyAccessContainer.TopAnchor.ConstraintEqualTo(autoUpdateButtonsView.BottomAnchor, (nfloat)SectionSpacing),
                earlyAccessContainer.HeightAnchor.ConstraintEqualTo((nfloat)TitleHeight),

                // Early access buttons
                earlyAccessButtonsView.TopAnchor.ConstraintEqualTo(earlyAccessContainer.BottomAnchor, (nfloat)Padding),
                earlyAccessButtonsView.LeftAnchor.ConstraintEqualTo(LeftAnchor),
                earlyAccessButtonsView.RightAnchor.ConstraintEqualTo(RightAnchor),
                earlyAccessButtonsView.BottomAnchor.ConstraintEqualTo(BottomAnchor)
            });

            // The title fields live inside their containers, but they are still added here one by
            // one.
            disposable.Add(updateCheckFrequencyContainer);
            disposable.Add(autoUpdateButtonsView);
            disposable.Add(earlyAccessContainer);
            disposable.Add(earlyAccessTitleTextField);
            disposable.Add(earlyAccessButtonsView);
            disposable.Add(updateCheckFrequencyTitleTextField);
        }

        private NSView BuildUpdateCheckContainer()
        {
            var container = new NSView
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            // Added to this view before any constraint refers to it, which keeps the anchors in
            // InitializeLayout valid.
            AddSubview(container);

            updateCheckFrequencyTitleTextField = new ThemedTextField2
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

            container.AddSubview(updateCheckFrequencyTitleTextField);

            // Takes the view model so that each Bind call below can read that model's
            // enabled-state properties.
            autoUpdateButtonsView = new BoundView<SettingsUpdateCheckViewModel>(viewModel, default(BindingMode), 3);
            AddSubview(autoUpdateButtonsView);

            disposable.Add(updateCheckFrequencyTitleTextField.Localize("CommonTerms.UpdateCheckFrequency"));

            // Off and On are bound in the same order in both sections and differ only in the last
            // boolean flags passed. Each Bind returns the button, which is then centred.
            autoUpdateButtonsView.Bind(viewModel.AutoUpdatesOff, _vm => _vm.AutoUpdateOffButtonEnabled, "CommonTerms.Off", null, null, null, true, true, false, -1, -1).Alignment = NSTextAlignment.Center;

            autoUpdateButtonsView.Bind(viewModel.AutoUpdatesOn, _vm => _vm.AutoUpdateOnButtonEnabled, "CommonTerms.On", null, null, null, true, false, true, -1, -1).Alignment = NSTextAlignment.Center;

            return container;
        }

        private NSView BuildEarlyAccessContainer()
        {
            var container = new NSView
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            AddSubview(container);

            earlyAccessTitleTextField = new ThemedTextField2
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

            container.AddSubview(earlyAccessTitleTextField);

            // Unlike the first section, this button view is added to this view only after its
            // buttons are bound. Both orders put it in place before the constraints are built.
            earlyAccessButtonsView = new BoundView<SettingsUpdateCheckViewModel>(viewModel, default(BindingMode), 3);

            earlyAccessButtonsView.Bind(viewModel.EarlyAccessOff, _vm => _vm.EarlyAccessOffButtonEnabled, "CommonTerms.Off", null, null, null, true, true, false, -1, -1).Alignment = NSTextAlignment.Center;

            earlyAccessButtonsView.Bind(viewModel.EarlyAccessOn, _vm => _vm.EarlyAccessOnButtonEnabled, "CommonTerms.On", null, null, null, true, false, true, -1, -1).Alignment = NSTextAlignment.Center;

            AddSubview(earlyAccessButtonsView);

            // Localize returns a disposable, and keeping it ties the title's localization to this
            // view's lifetime.
            disposable.Add(earlyAccessTitleTextField.Localize("CommonTerms.UpdatesEarlyAccess"));

            return container;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// The owned views and subscriptions are released only on explicit disposal, where
        /// disposing is true. The base class is always called afterwards.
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
    }
}
