/*
 * Shows a channel's enabled state as three options (off, manual and auto) inside one bound view
 * that fills this view. Each option is tied to a setter and a matching state flag on the view
 * model. The constructor builds the subview first, then binds the options, then invalidates the
 * view model. The bound view is held in a disposable group that is released when this view is
 * disposed.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.ChannelOptions;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace SerialDecodingViews
{
    public class ChannelEnabledOptionView : NSView
    {
        /// <summary>
        /// Create a new `ChannelEnabledOptionView`.
        /// </summary>
        /// <param name="viewModel">The view model.</param>
        public ChannelEnabledOptionView(ChannelEnabledOptionViewModel viewModel)
        {
            this.viewModel = viewModel;

            // Must run before BindControls, which calls Bind on titleView and would fail while it
            // is still null.
            this.CreateHierarchy();
            this.BindControls();

            // Runs only after all three options are bound.
            this.viewModel.Invalidate();
        }

        private void CreateHierarchy()
        {
            this.titleView = new BoundView<ChannelEnabledOptionViewModel>(viewModel, default(BindingMode), 3);
            AddSubview(this.titleView);

            // All four edges are equal, with multiplier 1 and offset 0, so the bound view takes
            // this view's full size.
            this.AddConstraints(new[] {
                NSLayoutConstraint.Create(this.titleView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0f),
                NSLayoutConstraint.Create(this.titleView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0f),
                NSLayoutConstraint.Create(this.titleView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f),
                NSLayoutConstraint.Create(this.titleView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f)
            });

            // Ties the bound view's lifetime to this view's Dispose.
            this.disposables.Add(this.titleView);
        }

        private void BindControls()
        {
            // Each Bind returns an object whose Alignment is set to center, so all three option
            // titles are centered.
            this.titleView.Bind(this.viewModel.SetOff, vm => vm.IsOff, "CommonTerms.Off", null, null, null, true, true, false, -1, -1)
                .Alignment = NSTextAlignment.Center;
            this.titleView.Bind(this.viewModel.SetManual, vm => vm.IsManual, "Channel.Manual", null, null, null, true, false, false, -1, -1)
                .Alignment = NSTextAlignment.Center;
            this.titleView.Bind(this.viewModel.SetAuto, vm => vm.IsAuto, "Channel.Auto", null, null, null, true, false, true, -1, -1)
                .Alignment = NSTextAlignment.Center;
        }

        protected override void Dispose(bool disposing)
        {
            // The managed disposables are released only on explicit disposal, not on the finalizer
            // path.
            if (disposing)
                this.disposables.Dispose();
            base.Dispose(disposing);
        }

        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private nfloat OptionTitleFontSize = 21;

        private ChannelEnabledOptionViewModel viewModel;
        private BoundView<ChannelEnabledOptionViewModel> titleView;
    }
}
