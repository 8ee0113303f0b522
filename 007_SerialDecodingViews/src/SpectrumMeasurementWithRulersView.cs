/*
 * Builds a macOS edit panel for a spectrum measurement: a vertical stack with a channel picker, a
 * scope picker, a measurement-window picker and a peak-span view found through the view locator.
 * The constructor lays out the subviews first and then wires two view-model flags to methods that
 * show or hide the scope and window bars. Every label, grid, localization subscription and binding
 * it creates goes into one CompositeDisposable, which the view releases only when disposed
 * explicitly.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;

namespace SerialDecodingViews
{
    public class SpectrumMeasurementWithRulersView : MeasurementEditView
    {
        /// <summary>
        /// The view model drives every grid and both visibility flags; it is the same object handed
        /// to the base class.
        /// </summary>
        private readonly SpectrumMeasurementWithRulersEditViewModel _viewModel;
        /// <summary>
        /// Kept as a field because SetScopeOptionVisible toggles it after construction.
        /// </summary>
        private NSView _scopeBar;
        /// <summary>
        /// Kept as a field because SetWindowOptionsVisible toggles it after construction.
        /// </summary>
        private NSView _windowsBar;
        /// <summary>
        /// Collects every disposable this view creates so that Dispose can release them together.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();

        /// <summary>
        /// Order matters: the bars must exist before SetupBindings, because its callbacks set
        /// Hidden on _scopeBar and _windowsBar.
        /// </summary>
        public SpectrumMeasurementWithRulersView(SpectrumMeasurementWithRulersEditViewModel viewModel) : base(viewModel)
        {
            _viewModel = viewModel;
            SetupSubViews();
            SetupBindings();
            // Called last, once both the subviews and the bindings are in place.
            _viewModel.Invalidate();
        }

        private void SetupSubViews()
        {
            // DetachesHiddenViews removes a hidden arranged view from the stack's layout, so
            // hiding the scope or windows bar closes its gap instead of leaving empty space.
            var bar = new NSStackView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Orientation = NSUserInterfaceLayoutOrientation.Vertical,
                DetachesHiddenViews = true,
                Spacing = 14,
            };

            containerView.AddSubview(bar);
            // Pins the stack to all four edges of containerView, so the stack's content fills the
            // container.
            containerView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(bar, NSLayoutAttribute.Left, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(bar, NSLayoutAttribute.Top, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(bar, NSLayoutAttribute.Right, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(bar, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Bottom, 1, 0),
            });

            var channelBar = CreateChannelBar();
            _scopeBar = CreateScopeBar();
            _windowsBar = CreateWindowsBar();

            // The peak-span view is chosen by the runtime type of PeakSpanVm and added to the
            // disposables so that it is released with this view.
            var labelView = _viewLocator.CreateView(_viewModel.PeakSpanVm.GetType(), _viewModel.PeakSpanVm) as NSView;
            _disposables.Add(labelView);

            // Arranged order sets the top-to-bottom order: channels, scope, windows, peak span.
            bar.AddArrangedSubview(channelBar);
            bar.AddArrangedSubview(_scopeBar);
            bar.AddArrangedSubview(_windowsBar);
            bar.AddArrangedSubview(labelView);

            // The stack only lays out along its vertical axis, so these left and right constraints
            // stretch each child to the full width of the stack.
            bar.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(channelBar, NSLayoutAttribute.Left, NSLayoutRelation.Equal, bar, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(channelBar, NSLayoutAttribute.Right, NSLayoutRelation.Equal, bar, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_scopeBar, NSLayoutAttribute.Left, NSLayoutRelation.Equal, bar, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_scopeBar, NSLayoutAttribute.Right, NSLayoutRelation.Equal, bar, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_windowsBar, NSLayoutAttribute.Left, NSLayoutRelation.Equal, bar, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_windowsBar, NSLayoutAttribute.Right, NSLayoutRelation.Equal, bar, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(labelView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, bar, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(labelView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, bar, NSLayoutAttribute.Right, 1, 0),
            });
        }

        /// <summary>
        /// Returns a container holding a localized caption with a channel grid 5 points below it;
        /// the grid is pinned to the container's bottom, so the container's height follows the
        /// grid.
        /// </summary>
        private NSView CreateChannelBar()
        {
            var viewContainer = new NSView
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            var label = new ThemedTextField();
            _disposables.Add(label);
            // Localize returns a disposable subscription; keeping it ties the caption's text
            // updates to this view's lifetime.
            _disposables.Add(label.Localize("Measurements.channelLabel.Text"));

            // The choices come from a lambda rather than a snapshot, so the grid reads
            // ChannelChoices from the view model each time. Each choice s maps to a key by prefix,
            // so a choice "A" becomes "Channel.Sources.A".
            var channels = new ChoiceGridView(_viewModel,
                () => _viewModel.ChannelChoices,
                _viewModel.ChannelColumns, s => "Channel.Sources." + s)
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            _disposables.Add(channels);

            viewContainer.AddSubview(label);
            viewContainer.AddSubview(channels);
            viewContainer.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(channels, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(channels, NSLayoutAttribute.Left, NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(channels, NSLayoutAttribute.Right, NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(channels, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Bottom, 1, 0),
            });
            return viewContainer;
        }

        /// <summary>
        /// Same shape as the channel bar, but uses a generic CollectionGridView that reads both the
        /// selected scope and the list of scope choices from the view model.
        /// </summary>
        private NSView CreateScopeBar()
        {
            var viewContainer = new NSView
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            var label = new ThemedTextField();
            _disposables.Add(label);
            _disposables.Add(label.Localize("Measurements.scopeLabel.Text"));

            // Scope keys are built as "Measurements." + s; the remaining positional arguments are
            // passed to CollectionGridView as written.
            var scopes = new CollectionGridView<SpectrumMeasurementWithRulersEditViewModel>(_viewModel,
                vm => vm.SelectedScope,
                vm => vm.ScopeChoices,
                s => "Measurements." + s,
                null, default(BindingMode), false, 2, null, -1, -1);
            _disposables.Add(scopes);

            viewContainer.AddSubview(label);
            viewContainer.AddSubview(scopes);
            viewContainer.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(scopes, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(scopes, NSLayoutAttribute.Left, NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(scopes, NSLayoutAttribute.Right, NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(scopes, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Bottom, 1, 0),
            });
            return viewContainer;
        }

        /// <summary>
        /// Same label-over-grid layout for the measurement windows, captioned with the
        /// "Measurements.RulerView" key.
        /// </summary>
        private NSView CreateWindowsBar()
        {
            var viewContainer = new NSView
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            var label = new ThemedTextField();
            _disposables.Add(label);
            _disposables.Add(label.Localize("Measurements.RulerView"));

            // Reuses ChannelColumns for the column count, and passes null where the channel grid
            // passes a key-prefix function.
            var windows = new ChoiceGridView(_viewModel,
                () => _viewModel.MeasurementWindows,
                _viewModel.ChannelColumns, null)
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            _disposables.Add(windows);

            viewContainer.AddSubview(label);
            viewContainer.AddSubview(windows);
            viewContainer.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(windows, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1, 5),
                NSLayoutConstraint.Create(windows, NSLayoutAttribute.Left, NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(windows, NSLayoutAttribute.Right, NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(windows, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, viewContainer, NSLayoutAttribute.Bottom, 1, 0),
            });
            return viewContainer;
        }

        /// <summary>
        /// Each AttachMethodUp call links a view-model flag to a setter and returns a disposable;
        /// storing it in _disposables detaches the link when the view is disposed.
        /// </summary>
        private void SetupBindings()
        {
            _disposables.Add(
                _viewModel.AttachMethodUp(() => _viewModel.IsMeasurementWindowOptionVisible, SetWindowOptionsVisible));
            _disposables.Add(
                _viewModel.AttachMethodUp(() => _viewModel.IsMeasurementScopeOptionVisible, SetScopeOptionVisible));
        }

        /// <summary>
        /// The composite is released only on the explicit disposing path; base.Dispose runs
        /// afterward in both cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _disposables.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Inverts the flag: true shows the windows bar, false hides it, and the stack then
        /// collapses its space.
        /// </summary>
        private void SetWindowOptionsVisible(bool isActive)
        {
            _windowsBar.Hidden = !(isActive);
        }
        /// <summary>
        /// Inverts the flag in the same way for the scope bar.
        /// </summary>
        private void SetScopeOptionVisible(bool isActive)
        {
            _scopeBar.Hidden = !isActive;
        }
    }
}
