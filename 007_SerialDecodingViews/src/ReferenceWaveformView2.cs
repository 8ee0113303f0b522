/*
 * Builds a panel of editing controls for one reference waveform and keeps them in step with a
 * ReferenceWaveformPropertiesViewModel. The constructor creates every control through
 * ControlFactory, lays them out with Auto Layout, then wires bindings so view-model changes update
 * visibility, enablement, validity borders and text. Every control and subscription is registered
 * in one CompositeDisposable, which Dispose releases. The order matters: controls must exist
 * before AddConstraints and SetupBindings refer to them.
 */
using System;
using AppKit;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.ReferenceWaveforms;
using System.Reactive.Disposables;
using Velbebex.Common.Types;

namespace SerialDecodingViews
{
    public class ReferenceWaveformView2 : NSView
    {
        #region Private Member Variables

        /// <summary>
        /// Fixed width shared by the two top columns: the name column on the left and the colour
        /// column on the right.
        /// </summary>
        private static readonly nfloat ColumnWidth = (nfloat)ConstantTable.c(15);
        /// <summary>
        /// Fixed width applied to each of the scale, offset and delay steppers.
        /// </summary>
        private static readonly nfloat StepperWidth = (nfloat)ConstantTable.a(80);

        private readonly int padding = SpacingMetrics.LineCount;
        /// <summary>
        /// Collects the disposables of every control and binding made through ControlFactory, so
        /// one Dispose call tears down all subscriptions to the view model.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly ISynchronizer Synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");

        #region Controls

        private ReferenceWaveformPropertiesViewModel _viewModel;
        private ThemedTextField2 _nameLabel;
        private ThemedView _channelNameContainer;
        private ThemedTextField2 _channelNameTextBox;
        private ThemedTextField2 _colourLabel;
        private ColorPickerView<ReferenceWaveformPropertiesViewModel> _colourWell;
        private ThemedTextField2 _scaleLabel;
        private StepperView _scaleStepper;
        private RangeInputView<ReferenceWaveformPropertiesViewModel> _scaleRangeInput;
        private ThemedTextField2 _offsetLabel;
        private StepperView _offsetStepper;
        private RangeInputView<ReferenceWaveformPropertiesViewModel> _offsetRangeInput;
        private ThemedTextField2 _delayLabel;
        private StepperView _delayStepper;
        private RangeInputView<ReferenceWaveformPropertiesViewModel> _delayRangeInput;
        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// Runs content creation, then bindings, then view-model invalidation, then an explicit
        /// visibility pass so the controls start out matching the current IsVisible value.
        /// </summary>
        public ReferenceWaveformView2(ReferenceWaveformPropertiesViewModel viewModel)
        {
            // Stored first because InitialiseContent passes it to the colour well and range-field
            // factories.
            _viewModel = viewModel;
            InitialiseContent();
            SetupBindings();
            ((ViewModelBase)_viewModel).Invalidate();
            // Applies the current visibility directly rather than depending on the IsVisible
            // binding to deliver an initial value.
            setVisibility(_viewModel.IsVisible);
        }

        #endregion

        #region Methods

        #region Protected Methods
        /// <summary>
        /// Releases the view-model subscriptions only on the explicit dispose path; the finalizer
        /// path goes straight to the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _disposables.Dispose();
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Private Methods
        private void InitialiseContent()
        {
            // Turned off so only the constraints added below decide this view's frame, not its
            // autoresizing mask.
            TranslatesAutoresizingMaskIntoConstraints = false;

            _nameLabel = ControlFactory.MakeLabel(_disposables, this, false);
            _channelNameContainer = ControlFactory.MakeContainer(_disposables, this);
            // The text box is placed inside its own container rather than directly in this view,
            // so the container can carry the validity border bound in SetupBindings and size the
            // box through its own height constraint.
            _channelNameTextBox = ControlFactory.MakeDefaultTextBox(_disposables, _channelNameContainer);

            _colourLabel = ControlFactory.MakeLabel(_disposables, this, false);
            // The colour well is bound to the view model's Colour property through the given
            // selector.
            _colourWell = ControlFactory.MakeColorWell<ReferenceWaveformPropertiesViewModel>(_viewModel, vm => vm.Colour, _disposables, this);

            _scaleLabel = ControlFactory.MakeLabel(_disposables, this, false);
            // Each commanded range field gets the value selector, its range selector, a getter for
            // the current value, a text formatter and previous and next commands, and returns the
            // stepper while handing the matching range input back through the out parameter. Scale
            // is formatted with FormatEngineeringNumberText, while offset and delay use
            // FormatEngineeringNumber.
            _scaleStepper = ControlFactory.MakeCommandedRangeField<ReferenceWaveformPropertiesViewModel>(
                _viewModel,
                _vm => _vm.Scale,
                _vm => _vm.ScaleRange,
                () => _viewModel.Scale,
                ValueConverters.FormatEngineeringNumberText,
                _viewModel.ScalePrevious,
                _viewModel.ScaleNext,
                _disposables,
                out _scaleRangeInput,
                this);

            _offsetLabel = ControlFactory.MakeLabel(_disposables, this, false);
            _offsetStepper = ControlFactory.MakeCommandedRangeField<ReferenceWaveformPropertiesViewModel>(
                _viewModel,
                _vm => _vm.Offset,
                _vm => _vm.OffsetRange,
                () => _viewModel.Offset,
                ValueConverters.FormatEngineeringNumber,
                _viewModel.OffsetPrevious,
                _viewModel.OffsetNext,
                _disposables,
                out _offsetRangeInput,
                this);

            _delayLabel = ControlFactory.MakeLabel(_disposables, this, false);
            _delayStepper = ControlFactory.MakeCommandedRangeField<ReferenceWaveformPropertiesViewModel>(
                _viewModel,
                _vm => _vm.Delay,
                _vm => _vm.DelayRange,
                () => _viewModel.Delay,
                ValueConverters.FormatEngineeringNumber,
                _viewModel.DelayPrevious,
                _viewModel.DelayNext,
                _disposables,
                out _delayRangeInput,
                this);

            // Called last, after every control exists, because each constraint refers to controls
            // created above.
            AddConstraints();
        }

        /// <summary>
        /// Lays out two columns at the top and three full-width rows beneath them. The name label
        /// and channel-name box sit at the left edge, and the colour label and colour well sit at
        /// the right edge, each ColumnWidth wide with a 5 point gap below its label. The scale row
        /// starts 15 points under the channel-name box, and each later row starts 15 points under
        /// the previous stepper, with 5 points between a label and its stepper.
        /// </summary>
        private void AddConstraints()
        {
            // The array size must match the constraints filled in below: 39 entries, indexed 0
            // through 38.
            NSLayoutConstraint[] constraints = new NSLayoutConstraint[39];
            constraints[0] = NSLayoutConstraint.Create(_nameLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0);
            constraints[1] = NSLayoutConstraint.Create(_nameLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0);
            constraints[2] = NSLayoutConstraint.Create(_nameLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, ColumnWidth);
            constraints[3] = NSLayoutConstraint.Create(_channelNameContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _nameLabel, NSLayoutAttribute.Bottom, 1f, 5);
            constraints[4] = NSLayoutConstraint.Create(_channelNameContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0);
            constraints[5] = NSLayoutConstraint.Create(_channelNameContainer, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, ColumnWidth);
            // The channel-name box and the colour well both have a fixed 22 point height, matching
            // the steppers, so the two top columns line up.
            constraints[6] = NSLayoutConstraint.Create(_channelNameContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 22);
            constraints[7] = NSLayoutConstraint.Create(_colourLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0);
            constraints[8] = NSLayoutConstraint.Create(_colourLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0);
            constraints[9] = NSLayoutConstraint.Create(_colourLabel, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, ColumnWidth);
            constraints[10] = NSLayoutConstraint.Create(_colourWell, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _colourLabel, NSLayoutAttribute.Bottom, 1f, 5);
            constraints[11] = NSLayoutConstraint.Create(_colourWell, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0);
            constraints[12] = NSLayoutConstraint.Create(_colourWell, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, ColumnWidth);
            constraints[13] = NSLayoutConstraint.Create(_colourWell, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 22);
            // The scale row is anchored to the left column only, so the colour well's height has
            // no effect on the vertical stack.
            constraints[14] = NSLayoutConstraint.Create(_scaleLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _channelNameContainer, NSLayoutAttribute.Bottom, 1f, 15);
            constraints[15] = NSLayoutConstraint.Create(_scaleLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0);
            constraints[16] = NSLayoutConstraint.Create(_scaleLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0);
            constraints[17] = NSLayoutConstraint.Create(_scaleStepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _scaleLabel, NSLayoutAttribute.Bottom, 1f, 5);
            constraints[18] = NSLayoutConstraint.Create(_scaleStepper, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0);
            constraints[19] = NSLayoutConstraint.Create(_scaleStepper, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0);
            // Each stepper is pinned to both the left and right edges and also given a fixed
            // StepperWidth. Together these constraints force this view's width to StepperWidth.
            constraints[20] = NSLayoutConstraint.Create(_scaleStepper, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, StepperWidth);
            constraints[21] = NSLayoutConstraint.Create(_scaleStepper, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 22);
            constraints[22] = NSLayoutConstraint.Create(_offsetLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _scaleStepper, NSLayoutAttribute.Bottom, 1f, 15);
            constraints[23] = NSLayoutConstraint.Create(_offsetLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0);
            constraints[24] = NSLayoutConstraint.Create(_offsetLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0);
            constraints[25] = NSLayoutConstraint.Create(_offsetStepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _offsetLabel, NSLayoutAttribute.Bottom, 1f, 5);
            constraints[26] = NSLayoutConstraint.Create(_offsetStepper, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0);
            constraints[27] = NSLayoutConstraint.Create(_offsetStepper, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0);
            constraints[28] = NSLayoutConstraint.Create(_offsetStepper, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, StepperWidth);
            constraints[29] = NSLayoutConstraint.Create(_offsetStepper, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 22);
            constraints[30] = NSLayoutConstraint.Create(_delayLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _offsetStepper, NSLayoutAttribute.Bottom, 1f, 15);
            constraints[31] = NSLayoutConstraint.Create(_delayLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0);
            constraints[32] = NSLayoutConstraint.Create(_delayLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0);
            constraints[33] = NSLayoutConstraint.Create(_delayStepper, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _delayLabel, NSLayoutAttribute.Bottom, 1f, 5);
            constraints[34] = NSLayoutConstraint.Create(_delayStepper, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0);
            constraints[35] = NSLayoutConstraint.Create(_delayStepper, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0);
            constraints[36] = NSLayoutConstraint.Create(_delayStepper, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, StepperWidth);
            constraints[37] = NSLayoutConstraint.Create(_delayStepper, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 22);
            // Pinning the last stepper to the bottom closes the vertical chain, so the view's
            // height comes from its content: label heights, plus 5 point gaps, plus 22 point
            // stepper heights, plus 15 point gaps between rows.
            constraints[38] = NSLayoutConstraint.Create(_delayStepper, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0);
            // Adds all 39 constraints to this view at once.
            AddConstraints(constraints);
        }

        /// <summary>
        /// Sets localized text on the five labels using resource keys, then links view-model
        /// properties to actions on the view. All of these registrations go into _disposables.
        /// </summary>
        private void SetupBindings()
        {
            ControlFactory.LocalizeTextField(_nameLabel, "ReferenceWaveforms.Name", _disposables);
            // Two-way binding: typing in the box writes ChannelName, and changes to ChannelName
            // refresh the box.
            ControlFactory.BindTextBoxTwoWay(_viewModel, _channelNameTextBox, () => _viewModel.ChannelName, () => _viewModel.ChannelName, _disposables);
            ControlFactory.LocalizeTextField(_scaleLabel, "ReferenceWaveforms.VerticalScale", _disposables);
            ControlFactory.LocalizeTextField(_offsetLabel, "ReferenceWaveforms.VerticalOffset", _disposables);
            ControlFactory.LocalizeTextField(_delayLabel, "ReferenceWaveforms.Delay", _disposables);
            ControlFactory.LocalizeTextField(_colourLabel, "CommonTerms.Colour", _disposables);
            // IsVisible drives setVisibility, and CanEditScaleOffset drives setScaleOffsetEnabled.
            ControlFactory.BindBoolAction(_viewModel, () => _viewModel.IsVisible, setVisibility, _disposables);
            ControlFactory.BindBoolAction(_viewModel, () => _viewModel.CanEditScaleOffset, setScaleOffsetEnabled, _disposables);
            // The channel-name container's border reflects IsChannelNameValid.
            ControlFactory.BindBorderValidity(_viewModel, _channelNameContainer, () => _viewModel.IsChannelNameValid, _disposables);
        }

        /// <summary>
        /// Enables or disables all three steppers and the range inputs that came back from the
        /// factory, so the delay field follows CanEditScaleOffset exactly like scale and offset do.
        /// </summary>
        private void setScaleOffsetEnabled(bool isEnabled)
        {
            _delayStepper.IsEnabled = isEnabled;
            _offsetStepper.IsEnabled = isEnabled;
            _scaleStepper.IsEnabled = isEnabled;
            _scaleRangeInput.IsEnabled = isEnabled;
            _offsetRangeInput.IsEnabled = isEnabled;
            _delayRangeInput.IsEnabled = isEnabled;
        }

        /// <summary>
        /// Hides or shows each top-level control. The channel-name text box has no line of its own
        /// here because it lives inside _channelNameContainer and is hidden along with it.
        /// </summary>
        private void setVisibility(bool isVisible)
        {
            ((NSView)_nameLabel).Hidden = !isVisible;
            _channelNameContainer.Hidden = !isVisible;
            ((NSView)_colourLabel).Hidden = !isVisible;
            _colourWell.Hidden = !isVisible;
            ((NSView)_scaleLabel).Hidden = !isVisible;
            _scaleStepper.Hidden = !isVisible;
            ((NSView)_offsetLabel).Hidden = !isVisible;
            _offsetStepper.Hidden = !isVisible;
            ((NSView)_delayLabel).Hidden = !isVisible;
            _delayStepper.Hidden = !isVisible;
        }
        #endregion

        #endregion
    }
}
