/*
 * Builds a macOS panel for editing the minimum and maximum of a maths channel range. Each bound is
 * a caption above a bordered container holding an engineering-number field, and a button beside
 * the minimum field runs the view model's reset-to-best-guess command. The constructor works out
 * widths, creates the controls, pins them with Auto Layout, then wires captions, the command and
 * validity borders before calling the view model's Invalidate. A single CompositeDisposable,
 * passed to every factory call, is released when the view is disposed.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.MathsChannels.ValidatingTabs;

namespace SerialDecodingViews
{
    public class MathsChannelRangeView : ResizableView
    {
        /// <summary>
        /// Handed to every ControlFactory call and given the command binding, so the single Dispose
        /// call in Dispose releases whatever those calls registered.
        /// </summary>
        private readonly CompositeDisposable _disposable;
        private readonly MathsChannelRangeViewModel _viewModel;

        private NSView _rangeMax;
        private ThemedTextField2 _rangeMaxCap;
        private ThemedView _rangeMaxContainer;
        private NSView _rangeMin;
        private ThemedTextField2 _rangeMinCap;
        private ThemedView _rangeMinContainer;
        private ThemedButton3 _resetToBestGuessRangeView;

        /// <summary>
        /// Width given to both range fields when they are created; it is set by PositionElements
        /// and stays 0 until then.
        /// </summary>
        private float _length;
        private float _minCapWidth;
        
        [IoCConstructor]
        public MathsChannelRangeView(MathsChannelRangeViewModel viewModel)
        {
            _viewModel = viewModel;

            _disposable = new CompositeDisposable();
            // Controls must exist before InitializeBindings, because every binding there reads a
            // field that SetupView assigns.
            SetupView();
            InitializeBindings();

            // Called only after every binding is in place, so whatever it changes is seen by the
            // controls bound above.
            _viewModel.Invalidate();
        }

        private void SetupView()
        {
            // Lets the explicit constraints from InstallConstraints alone decide this view's
            // placement, without extra constraints generated from an autoresizing mask.
            TranslatesAutoresizingMaskIntoConstraints = false;

            // Must run before CreateElements: the range fields read _length when they are made,
            // and swapping the calls would create them with a length of 0.
            PositionElements();
            CreateElements();
            // Runs last because each constraint refers to a control that CreateElements has
            // already assigned.
            InstallConstraints();
        }

        /// <summary>
        /// Creates the various UI objects within this view. Additional initialisation of objects
        /// should not take place within this method.
        /// </summary>
        private void CreateElements()
        {
            _rangeMinCap = ControlFactory.MakeLabel(_disposable, this, false);

            _rangeMinContainer = ControlFactory.MakeContainer(_disposable, this);

            // The minimum and maximum fields are built the same way and differ only in the
            // RangeMin or RangeMax selectors; both also take the shared MathsChannelRange
            // expression.
            _rangeMin = ControlFactory.MakeEngineeringRangeView(_viewModel,
                _vm => _vm.RangeMin,
                _vm => _vm.MathsChannelRange,
                () => _viewModel.RangeMin,
                ValueConverters.FormatEngineeringNumber,
                _disposable, _rangeMinContainer,
                _length, false, NSTextAlignment.Left);

            _rangeMaxCap = ControlFactory.MakeLabel(_disposable, this, false);

            _rangeMaxContainer = ControlFactory.MakeContainer(_disposable, this);

            _rangeMax = ControlFactory.MakeEngineeringRangeView(_viewModel,
                _vm => _vm.RangeMax,
                _vm => _vm.MathsChannelRange,
                () => _viewModel.RangeMax,
                ValueConverters.FormatEngineeringNumber,
                _disposable, _rangeMaxContainer,
                _length, false, NSTextAlignment.Left);

            // The same ConstantTable.GetInt(5) value also sets the height of both containers and
            // of this button in InstallConstraints.
            _resetToBestGuessRangeView = ControlFactory.MakeButton(_disposable, this, ConstantTable.GetInt(5), false);
        }

        /// <summary>
        /// Calculates the widths used by the elements of the view.
        /// </summary>
        private void PositionElements()
        {
            _minCapWidth = ConstantTable.GetFloat(31);
            _length = _minCapWidth - (float)SpacingMetrics.LeadingInset;
        }

        /// <summary>
        /// Installs the constraints for positioning the UI elements.
        /// </summary>
        private void InstallConstraints()
        {
            // Vertical chain from the top: max caption 10 down, max container 5 below it, min
            // caption 15 below that, min container 5 below it. The min container and the button
            // are both pinned to this view's bottom, so the chain sets the view's height. All left
            // edges are inset 9, and the button sits 16 to the right of the min container.
            AddConstraints(new[]
            {
                // Maximum Range caption
                NSLayoutConstraint.Create(_rangeMaxCap, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1.0f, 10),
                NSLayoutConstraint.Create(_rangeMaxCap, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 9),
                NSLayoutConstraint.Create(_rangeMaxCap, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1.0f, 0),

                // Maximum Range
                NSLayoutConstraint.Create(_rangeMaxContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _rangeMaxCap, NSLayoutAttribute.Bottom, 1.0f, 5),
                NSLayoutConstraint.Create(_rangeMaxContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 9),
                NSLayoutConstraint.Create(_rangeMaxContainer, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, _minCapWidth),
                NSLayoutConstraint.Create(_rangeMaxContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, ConstantTable.GetInt(5)),

                // Minimum Range caption
                NSLayoutConstraint.Create(_rangeMinCap, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _rangeMaxContainer, NSLayoutAttribute.Bottom, 1.0f, 15),
                NSLayoutConstraint.Create(_rangeMinCap, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 9),
                NSLayoutConstraint.Create(_rangeMinCap, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, ConstantTable.GetFloat(30)),

                // Minimum Range
                NSLayoutConstraint.Create(_rangeMinContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _rangeMinCap, NSLayoutAttribute.Bottom, 1.0f, 5),
                NSLayoutConstraint.Create(_rangeMinContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1.0f, 9),
                NSLayoutConstraint.Create(_rangeMinContainer, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, _minCapWidth),
                NSLayoutConstraint.Create(_rangeMinContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, ConstantTable.GetInt(5)),
                NSLayoutConstraint.Create(_rangeMinContainer, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, 0),

                // Reset to Best Guess Range
                NSLayoutConstraint.Create(_resetToBestGuessRangeView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _rangeMinContainer, NSLayoutAttribute.Top, 1.0f, 0),
                NSLayoutConstraint.Create(_resetToBestGuessRangeView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _rangeMinContainer, NSLayoutAttribute.Right, 1.0f, 16),
                NSLayoutConstraint.Create(_resetToBestGuessRangeView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1.0f, ConstantTable.GetFloat(15)),
                NSLayoutConstraint.Create(_resetToBestGuessRangeView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1.0f, ConstantTable.GetInt(5)),
                NSLayoutConstraint.Create(_resetToBestGuessRangeView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1.0f, 0)
            });
        }

        /// <summary>
        /// Initialises the data binding for the UI elements.
        /// </summary>
        private void InitializeBindings()
        {
            ControlFactory.LocalizeTextField(_rangeMinCap, "MathsChannels.RangeMin", _disposable);
            ControlFactory.LocalizeTextField(_rangeMaxCap, "MathsChannels.RangeMax", _disposable);
            ControlFactory.LocalizeButton(_resetToBestGuessRangeView, "MathsChannels.RangeResetToBestGuess", _disposable);
            // The binding's disposable is added to _disposable, so the button stops driving the
            // command when the view is disposed.
            _disposable.Add(CommandBindingExtensions.BindCommand(_resetToBestGuessRangeView, _viewModel.ResetToBestGuessRangeCommand));
            // Each container's border follows its own validity flag, so the minimum and maximum
            // are marked independently.
            ControlFactory.BindBorderValidity(_viewModel, _rangeMinContainer, () => _viewModel.IsRangeMinValid, _disposable);
            ControlFactory.BindBorderValidity(_viewModel, _rangeMaxContainer, () => _viewModel.IsRangeMaxValid, _disposable);
        }
        
        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only on an explicit Dispose; the finalizer path
            // passes false and skips them.
            if (disposing)
            {
                _disposable.Dispose();
            }

            // The base class is called whether or not disposing is true.
            base.Dispose(disposing);
        }
        
    }
}
