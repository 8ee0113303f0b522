using System;
using System.Reactive.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Capture;
using Velbebex.GarraRio.Measurements;
using Velbebex.Helpers.Extensions.Engineering;
using Velbebex.Interfaces.Measurements;
using Velbebex.Measurements.Helpers;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// One measurement in the grid: its name, its channel (and the rulers' view while the rulers
    /// bound it) in the channel's colour, its value on each capture and the statistics of the
    /// values since the last reset, and its settings. The values stay empty until a capture gives
    /// the measurement something to measure.
    /// </summary>
    public class MeasurementLozengeViewModel : ViewModelBase
    {
        private readonly IDisposable subscription;
        private readonly MeasurementMainGridViewModel grid;
        private readonly StandInMeasurementStatistics statistics = new StandInMeasurementStatistics();
        private ValueLozengeStyle lozengeStyle;
        private string value = string.Empty;
        private string minimumValue = string.Empty;
        private string maximumValue = string.Empty;
        private string averageValue = string.Empty;
        private string standardDeviationValue = string.Empty;
        private int countValue;

        public MeasurementLozengeViewModel(MeasurementKind kind, MeasurementEditViewModelBase editSettings, MeasurementMainGridViewModel grid)
        {
            Kind = kind;
            EditSettingsViewModel = editSettings;
            this.grid = grid;
            DeleteCommand = new ActionCommand(() => grid.Remove(this));
            subscription = editSettings.WhenPropertyChanged
                .Where(p => p == nameof(MeasurementEditViewModelBase.Channel) || p == nameof(MeasurementEditViewModelBase.Scope)
                    || p == nameof(MeasurementEditViewModelBase.MeasurementWindow))
                .Subscribe(_ =>
                {
                    RaisePropertyChanged(nameof(ChannelAndRulerViewName));
                    RaisePropertyChanged(nameof(Color));
                });
        }

        public MeasurementKind Kind { get; }

        public string MeasurementName => Kind.ToString();

        public MeasurementEditViewModelBase EditSettingsViewModel { get; }

        public ICommand DeleteCommand { get; }

        public string ChannelAndRulerViewName => EditSettingsViewModel.Scope == MeasurementScope.BetweenRulers
            ? EditSettingsViewModel.Channel.Name + " " + EditSettingsViewModel.MeasurementWindow
            : EditSettingsViewModel.Channel.Name;

        public Color Color
        {
            get
            {
                var argb = EditSettingsViewModel.Channel.Argb;
                return new Color((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
            }
        }

        public ValueLozengeStyle LozengeStyle
        {
            get => lozengeStyle;
            set => SetProperty(ref lozengeStyle, value);
        }

        public string Value
        {
            get => value;
            private set => SetProperty(ref this.value, value);
        }

        public string MinimumValue
        {
            get => minimumValue;
            private set => SetProperty(ref minimumValue, value);
        }

        public string MaximumValue
        {
            get => maximumValue;
            private set => SetProperty(ref maximumValue, value);
        }

        public string AverageValue
        {
            get => averageValue;
            private set => SetProperty(ref averageValue, value);
        }

        public string StandardDeviationValue
        {
            get => standardDeviationValue;
            private set => SetProperty(ref standardDeviationValue, value);
        }

        public int CountValue
        {
            get => countValue;
            private set => SetProperty(ref countValue, value);
        }

        /// <summary>
        /// Takes the measurement on the capture of its channel, as the engine works it out with
        /// the measurement's settings, and adds the value to the statistics. Between rulers, the
        /// chosen view's rulers bound it: the scope's time rulers bound the samples, the
        /// spectrum's frequency rulers a spectrum measurement's bins (not a time measurement);
        /// with the channel rulers as threshold, edges are found at that view's signal rulers.
        /// With the channel not captured, a ruler it needs not placed, or a value the samples
        /// can't give, it has no value.
        /// </summary>
        public void Measure(StandInBuffer buffer)
        {
            var edges = EditSettingsViewModel as MeasurementEditSettingsViewModel;
            var spectrum = EditSettingsViewModel as SpectrumMeasurementEditViewModel;
            var rulers = grid.RulersOf(EditSettingsViewModel.MeasurementWindow);
            var onSpectrum = EditSettingsViewModel.MeasurementWindow == nameof(MeasurementTypes.Spectrum);
            var bounded = EditSettingsViewModel.Scope == MeasurementScope.BetweenRulers && (!onSpectrum || edges == null);
            var between = bounded ? Placed(rulers.TimeRuler) : null;
            var levels = edges?.UseRulerThreshold == true ? Placed(rulers.SignalRuler) : null;
            var measured = buffer.Waveforms.TryGetValue(EditSettingsViewModel.Channel.Index, out var samples)
                && (between != null || !bounded) && (levels != null || edges?.UseRulerThreshold != true)
                ? StandInMeasurements.Measure(Kind.ToString(), samples, buffer.SampleInterval, (edges?.HysteresisPercent.Value ?? 0) / 100,
                    edges?.IsThresholdTen == false ? 0.2 : 0.1, (int)(spectrum?.PeakSpanVm.PeakSpan.Value ?? 0),
                    onSpectrum ? null : between, onSpectrum ? between : null, levels)
                : null;
            Value = Format(measured);
            if (measured == null)
                return;
            statistics.Add(measured.Value);
            MinimumValue = Format(statistics.Minimum);
            MaximumValue = Format(statistics.Maximum);
            AverageValue = Format(statistics.Average);
            StandardDeviationValue = Format(statistics.StandardDeviation);
            CountValue = statistics.Count;
        }

        private static (double, double)? Placed(SingleRulerMeasurementViewModel ruler) =>
            ruler.AreBothActive ? (ruler.First.Value, ruler.Second.Value) : ((double, double)?)null;

        private string Format(double? value) =>
            value == null ? string.Empty : new EngineeringNumber(value.Value, MeasurementDefinitions.UnitOf(Kind)).ToResourceString();

        /// <summary>
        /// Forgets the statistics gathered so far.
        /// </summary>
        public void ResetStatistics()
        {
            statistics.Reset();
            MinimumValue = string.Empty;
            MaximumValue = string.Empty;
            AverageValue = string.Empty;
            StandardDeviationValue = string.Empty;
            CountValue = 0;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                subscription.Dispose();
                EditSettingsViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
