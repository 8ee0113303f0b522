using System;
using System.Linq.Expressions;
using Velbebex.MVVM.Base;

namespace SerialDecodingViews {
  public partial class TriggerOptionsPanelView {
    /// <summary>
    /// Each section's visibility follows the view model's flag of the same name. When a sub-view
    /// could not be created the layout was never built, so there is nothing to bind.
    /// </summary>
    private void PerformBinding() {
      if (_detailsView == null) {
        return;
      }

      Bind(() => _viewModel.AnalogSourceVisible, value => AnalogSourceVisible = value, () => AnalogSourceVisible);
      Bind(() => _viewModel.PulseSourceVisible, value => PulseSourceVisible = value, () => PulseSourceVisible);
      Bind(() => _viewModel.ThresholdViewVisible, value => ThresholdViewVisible = value, () => ThresholdViewVisible);
      Bind(() => _viewModel.Threshold2ViewVisible, value => Threshold2ViewVisible = value, () => Threshold2ViewVisible);
      Bind(() => _viewModel.HysteresisViewVisible, value => HysteresisViewVisible = value, () => HysteresisViewVisible);
      Bind(() => _viewModel.DirectionVisible, value => DirectionVisible = value, () => DirectionVisible);
      Bind(() => _viewModel.ConditionViewVisible, value => ConditionViewVisible = value, () => ConditionViewVisible);
      Bind(() => _viewModel.PulseTimeVisible, value => PulseTimeVisible = value, () => PulseTimeVisible);
      Bind(() => _viewModel.PulseTime2ViewVisible, value => PulseTime2ViewVisible = value, () => PulseTime2ViewVisible);
    }

    /// <summary>
    /// The setters add and remove constraints, so each runs for the first value and then only
    /// when the value changes.
    /// </summary>
    private void Bind(Expression<Func<bool>> property, Action<bool> set, Func<bool> current) {
      var first = true;
      _disposables.Add(_viewModel.AttachMethodUp(property, value => {
        if (first || value != current()) {
          first = false;
          set(value);
        }
      }));
    }
  }
}
