/*
 * Builds a probe-details panel: a localized name label, a bordered container with a text box bound
 * two-way to the view model's Name, and below them a child view that the view locator creates for
 * the units sub-view-model. Construction runs in a fixed order: subviews and constraints first,
 * then bindings that use those controls, then Invalidate on the view model. Controls, bindings and
 * the child view all go into one CompositeDisposable that Dispose releases.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details;

namespace SerialDecodingViews
{
    public class ProbeDetailsView : ResizableView
    {
        readonly ProbeDetailsViewModel _viewModel;
        /// <summary>
        /// Set by a field initializer, which runs before the constructor body, so it is ready when
        /// CreateSubviews asks it for the child view.
        /// </summary>
        IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

        NSView _unitsView;
        ThemedView _nameView;
        ThemedTextField2 _nameTextField;
        ThemedTextField2 _nameLabel;

        /// <summary>
        /// Holds every control and binding registered with it, so disposing it tears them all down
        /// at once.
        /// </summary>
        readonly CompositeDisposable _disposable;

        [IoCConstructor]
        public ProbeDetailsView (ProbeDetailsViewModel vm)
        {
            _viewModel = vm;
            _disposable = new CompositeDisposable();

            CreateSubviews();
            CreateBindings();

            // Runs only after the bindings exist, so any change notifications it raises reach the
            // bound controls.
            _viewModel.Invalidate();
        }

        void CreateSubviews()
        {
            _nameLabel = ControlFactory.MakeLabel(_disposable, this, false);
            _nameView = ControlFactory.MakeContainer(_disposable, this);
            _nameTextField = ControlFactory.MakeDefaultTextBox(_disposable, _nameView);

            // The view type is chosen from the runtime type of the units view model, and that same
            // instance is passed as the constructor argument.
            _unitsView = viewLocator.CreateView(_viewModel.ProbeDetailsUnitsViewModel.GetType(), new object[] { _viewModel.ProbeDetailsUnitsViewModel }) as NSView;

            AddSubview(_unitsView);
            _disposable.Add(_unitsView);

            CreateConstraints();
        }

        /// <summary>
        /// Stacks the controls vertically: label 6 points below the top, name container 6 below the
        /// label, units view 2 below that. The units view is pinned to both sides and the bottom,
        /// so it takes all remaining height.
        /// </summary>
        void CreateConstraints()
        {
            NSLayoutConstraint[] constraints = new[]
            {
                NSLayoutConstraint.Create(_nameLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 6),
                NSLayoutConstraint.Create(_nameLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 8),
                NSLayoutConstraint.Create(_nameLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, (nfloat)ConstantTable.c(30)),
                NSLayoutConstraint.Create(_nameView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _nameLabel, NSLayoutAttribute.Bottom, 1.0f, 6),
                NSLayoutConstraint.Create(_nameView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 9),
                NSLayoutConstraint.Create(_nameView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, (nfloat)ConstantTable.c(30)),
                NSLayoutConstraint.Create(_nameView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, ConstantTable.a(5)),
                NSLayoutConstraint.Create(_unitsView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _nameView, NSLayoutAttribute.Bottom, 1.0f, 2),
                NSLayoutConstraint.Create(_unitsView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 0),
                NSLayoutConstraint.Create(_unitsView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0),
                NSLayoutConstraint.Create(_unitsView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, 0),
            };

            this.AddConstraints(constraints);
        }

        void CreateBindings()
        {
            ControlFactory.LocalizeTextField(_nameLabel, "Probes.ProbeName", _disposable);

            ControlFactory.BindBorderValidity(_viewModel, _nameView, () => _viewModel.IsNameValid, _disposable);

            ControlFactory.BindTextBoxTwoWay(_viewModel, _nameTextField, () => _viewModel.Name, () => _viewModel.Name, _disposable);
        }

        protected override void Dispose(bool disposing)
        {
            // Managed teardown happens only when disposing is true. The finalizer path goes
            // straight to the base class.
            if (disposing) _disposable.Dispose();
            base.Dispose(disposing);
        }
    }
}
