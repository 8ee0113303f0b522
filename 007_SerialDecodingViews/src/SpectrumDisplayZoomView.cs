/*
 * Builds a panel with two labelled zoom fields, start and stop, each placed inside a transparent
 * button and flanked by decrease and increase buttons bound to view-model commands. The
 * constructor creates and lays out the subviews, wires the bindings, then calls Invalidate on the
 * view model. When StartZoom or StopZoom changes, the matching field's display text is rebound
 * through that field's serial disposable, so only the newest formatting binding stays alive. Every
 * view, subscription and binding created here is collected in one composite disposable and
 * released when the view is disposed.
 */
using Velbebex.Common.Types.Engineering;
using Velbebex.Common.Types.Ranges;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Spectrum.Options;
using System;
using System.Reactive.Linq;
using AppKit;
using Velbebex.MVVM.Cocoa;
using System.Linq.Expressions;
using System.Reactive.Disposables;

namespace SerialDecodingViews
{
	internal sealed class SpectrumDisplayZoomView : NSView
	{
		#region Field Declarations

		/// <summary>
		/// Supplies the zoom values, their ranges and the four step commands.
		/// </summary>
		private readonly SpectrumDisplayZoomOptionViewModel _vm;

		/// <summary>
		/// Owns every subview, subscription and binding created here; all are released together
		/// when Dispose runs with disposing true.
		/// </summary>
		private readonly CompositeDisposable _disposables = new CompositeDisposable();

		/// <summary>
		/// Each holds at most one display-text binding, and assigning a new one disposes the
		/// previous one; both are added to _disposables, so the last binding is released with the
		/// view.
		/// </summary>
		private readonly SerialDisposable _startDisplayBinding = new SerialDisposable();
		private readonly SerialDisposable _stopDisplayBinding = new SerialDisposable();

		/// <summary>
		/// Assigned in CreateAndAddSubViews and read by InitialiseBindings, so the construction
		/// order matters.
		/// </summary>
		private ScrollButtons _startButtons;
		private ScrollButtons _stopButtons;

		private RangeInputView<SpectrumDisplayZoomOptionViewModel> _startValue;
        private RangeInputView<SpectrumDisplayZoomOptionViewModel> _stopValue;

		#endregion
		
		#region Constructor

		public SpectrumDisplayZoomView(SpectrumDisplayZoomOptionViewModel vm)
		{
			_vm = vm;
			CreateAndAddSubViews();
			// Must follow CreateAndAddSubViews, because it reads _startButtons and _stopButtons,
			// which are null until then.
			InitialiseBindings();
			// Runs only after the change handlers are attached.
			_vm.Invalidate();
		}
		
		#endregion

		#region Private Method

		private void CreateAndAddSubViews()
		{
			NSView startLabel = CreateLabel("Spectrum.Start");
            NSView stopLabel = CreateLabel("Spectrum.Stop");
            NSView infoButton = new InfoPopoverButton("Spectrum.DisplayZoomInfo", "IconsImages.General_InfoButton_alpha_40x40");

            infoButton.TranslatesAutoresizingMaskIntoConstraints = false;

			_disposables.Add(infoButton);

            // The fields are created before their buttons because each button hosts its field as a
            // subview.
            _startValue = CreateZoomField(_vm, vm => vm.StartZoom, vm => vm.StartZoomRange);
            _stopValue = CreateZoomField(_vm, vm => vm.StopZoom, vm => vm.StopZoomRange);
            _startButtons = CreateZoomButtons(_startValue);
            _stopButtons = CreateZoomButtons(_stopValue);

			// The value fields are not added here; they enter the view hierarchy inside
			// _startButtons and _stopButtons.
			AddSubview(infoButton);
			AddSubview(startLabel);
            AddSubview(stopLabel);
            AddSubview(_startButtons);
            AddSubview(_stopButtons);

			// The start column is pinned to the left edge, and the stop column sits 16 points to
			// its right and reaches the info button; both button rows end at the bottom edge and
			// share the same fixed height.
			AddConstraints(new[]
			{
				startLabel.LeftAnchor.ConstraintEqualTo(LeftAnchor),
	            startLabel.TopAnchor.ConstraintGreaterThanOrEqualTo(TopAnchor),
	            NSLayoutConstraint.Create(startLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, ConstantTable.GetFloat(22), ConstantTable.GetInt32(119)),
                startLabel.HeightAnchor.ConstraintEqualTo((nfloat)15),
                stopLabel.LeftAnchor.ConstraintEqualTo(startLabel.RightAnchor, (nfloat)16),
                stopLabel.TopAnchor.ConstraintGreaterThanOrEqualTo(TopAnchor),
                stopLabel.RightAnchor.ConstraintEqualTo(infoButton.LeftAnchor),
                stopLabel.HeightAnchor.ConstraintEqualTo((nfloat)15),
                infoButton.TopAnchor.ConstraintEqualTo(TopAnchor),
	            infoButton.RightAnchor.ConstraintEqualTo(RightAnchor),
                infoButton.BottomAnchor.ConstraintEqualTo(stopLabel.BottomAnchor),
                _startButtons.LeftAnchor.ConstraintEqualTo(LeftAnchor),
                _startButtons.TopAnchor.ConstraintEqualTo(startLabel.BottomAnchor, (nfloat)5),
	            NSLayoutConstraint.Create(_startButtons, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, ConstantTable.GetFloat(22), ConstantTable.GetInt32(119)),
	            _startButtons.BottomAnchor.ConstraintEqualTo(BottomAnchor),
	            _startButtons.HeightAnchor.ConstraintEqualTo((nfloat)ConstantTable.GetInt32(5)),
	            _stopButtons.LeftAnchor.ConstraintEqualTo(_startButtons.RightAnchor, (nfloat)16),
                _stopButtons.TopAnchor.ConstraintEqualTo(stopLabel.BottomAnchor, (nfloat)5),
	            _stopButtons.RightAnchor.ConstraintEqualTo(RightAnchor),
	            _stopButtons.BottomAnchor.ConstraintEqualTo(BottomAnchor),
	            _stopButtons.HeightAnchor.ConstraintEqualTo((nfloat)ConstantTable.GetInt32(5))
            });
		}
		
		private void InitialiseBindings()
		{
			_disposables.Add(_startDisplayBinding);
			_disposables.Add(_stopDisplayBinding);
			// The subscriptions returned for both zoom properties are kept so they end with the
			// view.
			_disposables.Add(_vm.AttachMethodUp(() => _vm.StartZoom, OnStartZoomChanged));
			_disposables.Add(_vm.AttachMethodUp(() => _vm.StopZoom, OnStopZoomChanged));

            // In each pair, the left button decreases the zoom and the right button increases it.
            _disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_startButtons.LeftButton, _vm.DecreaseStartZoom));
            _disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_startButtons.RightButton, _vm.IncreaseStartZoom));
            _disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_stopButtons.LeftButton, _vm.DecreaseStopZoom));
            _disposables.Add(CommandBindingExtensions.BindCommand<ThemeSettingsItem>(_stopButtons.RightButton, _vm.IncreaseStopZoom));
		}

		private RangeInputView<SpectrumDisplayZoomOptionViewModel> CreateZoomField(
            SpectrumDisplayZoomOptionViewModel controlViewModel,
            Expression<Func<SpectrumDisplayZoomOptionViewModel, EngineeringNumber>> valueClause,
            Expression<Func<SpectrumDisplayZoomOptionViewModel, Range<EngineeringNumber>>> rangeClause)
        {
			var result = new RangeInputView<SpectrumDisplayZoomOptionViewModel>(controlViewModel, valueClause, rangeClause, 3, null)
			{
				IsPopupEnabled = true,
				IsEnabled = true,
				TranslatesAutoresizingMaskIntoConstraints = false,
				HasBackground = false,
				TextFont = AppFonts.SystemFont
			};
			
			_disposables.Add(result);
            return result;
		}

		private ScrollButtons CreateZoomButtons(RangeInputView<SpectrumDisplayZoomOptionViewModel> field)
        {
			var button = new NSButton
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Title = string.Empty,
				Transparent = true
			};
			
			// The constraints below centre the field in the button and keep it within the button's
			// bounds.
			button.AddSubview(field);

			button.AddConstraints(new[]
			{
				field.TopAnchor.ConstraintGreaterThanOrEqualTo(button.TopAnchor),
				field.LeftAnchor.ConstraintGreaterThanOrEqualTo(button.LeftAnchor),
				field.RightAnchor.ConstraintLessThanOrEqualTo(button.RightAnchor),
				field.BottomAnchor.ConstraintLessThanOrEqualTo(button.BottomAnchor),
				field.CenterXAnchor.ConstraintEqualTo(button.CenterXAnchor),
				field.CenterYAnchor.ConstraintEqualTo(button.CenterYAnchor)
			});

			// Clicking the transparent button refreshes the hosted field; disposing the
			// subscription removes the Activated handler.
			_disposables.Add(Observable
				.FromEventPattern<EventHandler, EventArgs>(x => { button.Activated += x; }, x => { button.Activated -= x; })
				.Subscribe(x => field.Refresh()));

			// Wraps the button so that ScrollButtons supplies the LeftButton and RightButton used
			// for the commands, each 16 points wide.
			var result = new ScrollButtons(button, true)
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				ButtonWidth = 16
			};

			result.RightButton.BezelStyle = NSBezelStyle.RegularSquare;
			result.LeftButton.BezelStyle = NSBezelStyle.RegularSquare;

			_disposables.Add(result);
			return result;
		}

		private NSView CreateLabel(string locKey)
        {
			var result = new ThemedTextField2()
			{
				TranslatesAutoresizingMaskIntoConstraints = false,
				Enabled = true,
				Editable = false,
				Bezeled = false,
				Bordered = false,
				DrawsBackground = false,
				Alignment = NSTextAlignment.Left,
				Font = AppFonts.SystemFont,
			};

			// Both the localization subscription and the label itself are released with the view.
			_disposables.Add(result.Localize(locKey));
			_disposables.Add(result);

			return result;
		}

		private void OnStartZoomChanged(EngineeringNumber value)
		{
			// The value argument is not used; the binding reads StartZoom again through the
			// expression.
			Localize(_startValue, () => _vm.StartZoom);
		}

		private void OnStopZoomChanged(EngineeringNumber value)
        {
			// As with the start field, the expression reads StopZoom again instead of using the
			// value passed in.
			Localize(_stopValue, () => _vm.StopZoom);
		}
		
		/// <summary>
		/// Formats the bound value as an engineering number and writes it to the control's
		/// DisplayText. The binding replaces the control's previous one and is released with the view.
		/// </summary>
		private void Localize(RangeInputView<SpectrumDisplayZoomOptionViewModel> control, Expression<Func<object>> bindable)
		{
			// Any control other than _startValue is given the stop binding slot.
			var binding = control == _startValue ? _startDisplayBinding : _stopDisplayBinding;
			binding.Disposable = (control.Localize(
				() => control.DisplayText,
				_vm,
				new[] { bindable },
				ValueConverters.FormatEngineeringNumber));
		}

		#endregion

		#region Member Overrides

		protected override void Dispose(bool disposing)
		{
			// Owned resources are released only when disposing is true, but the base class is
			// always called.
			if (disposing)
			{
				_disposables.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion
	}
}
