/*
 * Builds a probe scaling panel where the user picks between an equation editor and a lookup table.
 * A selector at the top holds a localized label and two buttons bound to the view model's show
 * commands. Below it, the equation and table views are created through the view locator from the
 * view model's child view models. They occupy the same area and are shown or hidden as
 * EquationVisible and TableVisible change. Every subview and subscription goes into one
 * CompositeDisposable, which Dispose releases in one step.
 */
using System.Linq.Expressions;
using System.Reactive.Disposables;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs;
using AppKit;
using CoreGraphics;

namespace SerialDecodingViews
{
    public class ProbeScalingView : ResizableView
    {
        private readonly ProbeScalingViewModel _viewModel;
        private readonly IViewLocator _viewLocator;
        /// <summary>
        /// Holds the label, the button group, both child views and the handles from Localize and
        /// AttachMethodUp, so disposing it tears down the subviews and their subscriptions
        /// together.
        /// </summary>
        private readonly CompositeDisposable _propertyChangedEventHandlerDisposable;

        [IoCConstructor]
        public ProbeScalingView(ProbeScalingViewModel viewModel)
        {
            // Resolved before SetupViews runs, because that method uses the locator to build the
            // equation and table views.
            _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
            // Constraints position this view, so the autoresizing mask must not generate competing
            // ones.
            TranslatesAutoresizingMaskIntoConstraints = false;

            _viewModel = viewModel;
            _propertyChangedEventHandlerDisposable = new CompositeDisposable();
            SetupViews();
            // Called only after SetupViews, so the bindings and visibility handlers attached there
            // already exist when it runs.
            _viewModel.Invalidate();
        }

        private void SetupViews()
        {
            // Declared before the local functions so they can capture these variables. The
            // functions read them when called, which is after both views are assigned below.
            NSView equationView = null;
            NSView tableView = null;
            void SetTableVisibility(bool visible) => tableView.Hidden = visible == false;
            void SetEquationVisibility(bool visible) => equationView.Hidden = visible == false;

            var methodSelector = CreateMethodSelector();
            AddSubview(methodSelector);
            equationView = _viewLocator.CreateView(_viewModel.ProbesScalingEquationViewModel.GetType(), _viewModel.ProbesScalingEquationViewModel) as NSView;
            _propertyChangedEventHandlerDisposable.Add(equationView);
            // Links EquationVisible to the equation view's Hidden flag. The returned handle is
            // kept so the link ends on disposal.
            _propertyChangedEventHandlerDisposable.Add(equationView.AttachMethodUp(_viewModel, () => _viewModel.EquationVisible, SetEquationVisibility));
            tableView = _viewLocator.CreateView(_viewModel.ProbesScalingTableViewModel.GetType(), _viewModel.ProbesScalingTableViewModel) as NSView;
            _propertyChangedEventHandlerDisposable.Add(tableView);
            _propertyChangedEventHandlerDisposable.Add(tableView.AttachMethodUp(_viewModel, () => _viewModel.TableVisible, SetTableVisibility));
            AddSubview(equationView);
            AddSubview(tableView);
            // Both content views are pinned to the same left, right and bottom edges under the
            // selector, so they overlap and only the visibility handlers decide which one is seen.
            // The equation view starts 4 points higher than the table view.
            AddConstraints(new[] {
                NSLayoutConstraint.Create(methodSelector, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, SpacingMetrics.TrailingInset - 3),
                NSLayoutConstraint.Create(methodSelector, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterX, 1, 0),
                NSLayoutConstraint.Create(methodSelector, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 0, ConstantTable.Get(144)),
                NSLayoutConstraint.Create(equationView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, methodSelector, NSLayoutAttribute.Bottom, 1, SpacingMetrics.TopInset - 4),
                NSLayoutConstraint.Create(equationView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(equationView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(equationView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(tableView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, methodSelector, NSLayoutAttribute.Bottom, 1, SpacingMetrics.TopInset),
                NSLayoutConstraint.Create(tableView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(tableView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(tableView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
            });
        }

        private NSView CreateMethodSelector()
        {
            // Groups the label and buttons so the constraints in SetupViews can place them as one
            // unit.
            var container = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };

            var label = new ThemedTextField2
            {
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                TranslatesAutoresizingMaskIntoConstraints = false,
                Font = AppFonts.SystemFontMedium
            };
            _propertyChangedEventHandlerDisposable.Add(label);
            _propertyChangedEventHandlerDisposable.Add(label.Localize("Probes.ScalingMethod"));
            container.AddSubview(label);

            var buttons = new BoundView<ProbeScalingViewModel>(_viewModel, default(BindingMode), 2);
            _propertyChangedEventHandlerDisposable.Add(buttons);
            container.AddSubview(buttons);

            // Each button runs its command and reflects the named boolean, so the highlighted
            // choice follows EquationVisible or TableVisible.
            buttons.Bind(_viewModel.ShowEquationCommand, vm => vm.EquationVisible, "Probes.ScalingEquation", null, null, null, true, true, false, -1, -1).TextAlignment = NSTextAlignment.Center;
            buttons.Bind(_viewModel.ShowTableCommand, vm => vm.TableVisible, "Probes.ScalingTable", null, null, null, true, false, true, -1, -1).TextAlignment = NSTextAlignment.Center;

            // Stacks the label above the buttons, both spanning the container's width. The label
            // meets the top and the buttons meet the bottom, so the container's height comes from
            // its content.
            container.AddConstraints(new[] {
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Top, NSLayoutRelation.Equal, container, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Right, NSLayoutRelation.Equal, container, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Left, NSLayoutRelation.Equal, container, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(label, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, buttons, NSLayoutAttribute.Top, 1, -SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(buttons, NSLayoutAttribute.Top, NSLayoutRelation.Equal, label, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(buttons, NSLayoutAttribute.Right, NSLayoutRelation.Equal, container, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(buttons, NSLayoutAttribute.Left, NSLayoutRelation.Equal, container, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(buttons, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, container, NSLayoutAttribute.Bottom, 1, 0),
            });

            return container;
        }

        protected override void Dispose(bool disposing)
        {
            // The collected views and subscriptions are released only on an explicit dispose. The
            // base class is disposed afterwards in either case.
            if (disposing)
                _propertyChangedEventHandlerDisposable.Dispose();
            base.Dispose(disposing);
        }
    }
}
