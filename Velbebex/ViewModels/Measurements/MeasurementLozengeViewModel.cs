using System;
using System.Reactive.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Measurements.Helpers;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Measurements.MeasurementEditSettings;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// One measurement in the grid: its name, its channel (and the rulers' view while the rulers
    /// bound it) in the channel's colour, its value and statistics, and its settings. The values
    /// stay empty until a capture gives the measurement something to measure.
    /// </summary>
    public class MeasurementLozengeViewModel : ViewModelBase
    {
        private readonly IDisposable subscription;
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
        /// Forgets the statistics gathered so far.
        /// </summary>
        public void ResetStatistics()
        {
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
