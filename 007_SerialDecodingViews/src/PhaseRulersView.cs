/*
 * Builds a phase-ruler settings panel by asking a view locator for one child view per option view
 * model held by the supplied PhaseRulersViewModel, then stacks those children vertically with Auto
 * Layout. The constructor stores the view model first because InitialiseUi reads its option view
 * models, and it calls Invalidate only after every child view exists. Each child is added to a
 * shared CompositeDisposable, so disposing the panel also disposes all five children.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Rulers.Phase;

namespace SerialDecodingViews
{
    public class PhaseRulersView : ResizableView
    {
        /// <summary>
        /// Resolved during field initialisation, which runs before the constructor body, so the
        /// locator is ready when InitialiseUi runs.
        /// </summary>
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator> ("VelbebexIoC.DefaultInstanceName");
        /// <summary>
        /// Owns the five child views; it is released only from Dispose(true).
        /// </summary>
        private readonly CompositeDisposable _disposable = new CompositeDisposable ();

        private readonly PhaseRulersViewModel _settings;
        private PartitionsOptionView _partitionView;
        private PhaseRulersWrapOptionView _wrapFrequencyView;
        private PhaseRulersCustomOptionsView _customOptionsView;
        private PhaseRulersBoundaryModeOptionView _boundaryModeView;
        private PhaseRulersEnabledOptionView _enabledView;

        public PhaseRulersView (PhaseRulersViewModel settings)
        {
            _settings = settings;
            // Must follow the assignment above, because building the child views reads the option
            // view models from _settings.
            InitialiseUi ();
            ((ViewModelBase)_settings).Invalidate ();
        }

        /// <summary>
        /// Turns off autoresizing-mask translation for every subview, so it must run after all
        /// AddSubview calls, or later children would keep their implicit frame constraints.
        /// </summary>
        private void CreateConstraints ()
        {
            foreach (var subview in Subviews)
                subview.TranslatesAutoresizingMaskIntoConstraints = false;

            // Forms a single vertical chain: the enabled view is pinned to the top, and each
            // following view sits 15 points below the one before it. Every left edge is inset by
            // SpacingMetrics.CaptionWidth. The boundary-mode and custom-options views reach the
            // right edge with multiplier 1, while the enabled, partition and wrap views take their
            // right-edge multiplier from ConstantTable or UpDownGroupMetrics. Tying the wrap
            // view's bottom to the panel lets the panel's height follow its content.
            AddConstraints (new[] {
                NSLayoutConstraint.Create (_enabledView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create (_enabledView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, SpacingMetrics.CaptionWidth),
                NSLayoutConstraint.Create (_enabledView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, (nfloat)ConstantTable.c (27), 0),

                NSLayoutConstraint.Create (_boundaryModeView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _enabledView, NSLayoutAttribute.Bottom, 1, 15),
                NSLayoutConstraint.Create (_boundaryModeView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, SpacingMetrics.CaptionWidth),
                NSLayoutConstraint.Create (_boundaryModeView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),

                NSLayoutConstraint.Create (_customOptionsView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _boundaryModeView, NSLayoutAttribute.Bottom, 1, 15),
                NSLayoutConstraint.Create (_customOptionsView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, SpacingMetrics.CaptionWidth),
                NSLayoutConstraint.Create (_customOptionsView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),

                NSLayoutConstraint.Create (_partitionView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _customOptionsView, NSLayoutAttribute.Bottom, 1, 15),
                NSLayoutConstraint.Create (_partitionView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, SpacingMetrics.CaptionWidth),
                NSLayoutConstraint.Create (_partitionView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, (nfloat)UpDownGroupMetrics.SingleWidthScaling, 0),

                NSLayoutConstraint.Create (_wrapFrequencyView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _partitionView, NSLayoutAttribute.Bottom, 1, 15),
                NSLayoutConstraint.Create (_wrapFrequencyView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, SpacingMetrics.CaptionWidth),
                NSLayoutConstraint.Create (_wrapFrequencyView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, (nfloat)ConstantTable.c (27), 0),

                NSLayoutConstraint.Create (_wrapFrequencyView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, ConstantTable.a (75))
            });
        }

        /// <summary>
        /// Each view is requested for the runtime type of its view model, so the locator chooses
        /// the view registered for that concrete type, and the same instance is passed in as the
        /// view's data.
        /// </summary>
        private void InitialiseUi ()
        {
            _enabledView = _viewLocator.CreateView (_settings.EnabledOptionViewModel.GetType (), _settings.EnabledOptionViewModel) as PhaseRulersEnabledOptionView;
            _boundaryModeView = _viewLocator.CreateView (_settings.BoundaryModeOptionViewModel.GetType (), _settings.BoundaryModeOptionViewModel) as PhaseRulersBoundaryModeOptionView;
            _customOptionsView = _viewLocator.CreateView (_settings.CustomOptionsViewModel.GetType (), _settings.CustomOptionsViewModel) as PhaseRulersCustomOptionsView;
            _partitionView = _viewLocator.CreateView (_settings.PartitionsOptionViewModel.GetType (), _settings.PartitionsOptionViewModel) as PartitionsOptionView;
            _wrapFrequencyView = _viewLocator.CreateView (_settings.WrapOptionViewModel.GetType (), _settings.WrapOptionViewModel) as PhaseRulersWrapOptionView;

            // Ties each child's lifetime to this panel's Dispose.
            _disposable.Add (_enabledView);
            _disposable.Add (_boundaryModeView);
            _disposable.Add (_customOptionsView);
            _disposable.Add (_partitionView);
            _disposable.Add (_wrapFrequencyView);

            AddSubview (_enabledView);
            AddSubview (_boundaryModeView);
            AddSubview (_customOptionsView);
            AddSubview (_partitionView);
            AddSubview (_wrapFrequencyView);

            // Runs last because a constraint between a child and this view is valid only once both
            // share a view hierarchy.
            CreateConstraints ();
        }

        /// <summary>
        /// Managed children are disposed only on an explicit Dispose, not from finalisation, and
        /// always before the base class releases the native view.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
            if (disposing)
                _disposable.Dispose ();

            base.Dispose (disposing);
        }
    }
}
