using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Velbebex.GarraRio.Capture;
using Velbebex.Interfaces.Measurements;
using Velbebex.Measurements.Helpers;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.Spectrum.Options;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// The measurements shown in the docked panel, as lozenges of one style chosen from
    /// <see cref="ValueLozengeStyle"/>; only the summary style shows statistics, so only it
    /// offers to reset them.
    /// </summary>
    public class MeasurementMainGridViewModel : ViewModelBase
    {
        private ValueLozengeStyle lozengeStyle = ValueLozengeStyle.Minimum;
        private double sizeRatio;
        private StandInBuffer measured;
        private readonly RulersMeasurementViewModel scopeRulers;
        private readonly RulersMeasurementViewModel spectrumRulers;

        public MeasurementMainGridViewModel(RulersMeasurementViewModel scopeRulers, RulersMeasurementViewModel spectrumRulers)
        {
            this.scopeRulers = scopeRulers;
            this.spectrumRulers = spectrumRulers;
            ResetAllMeasurementStatisticsCommand = new ActionCommand(() =>
            {
                foreach (var measurement in Measurements)
                    measurement.ResetStatistics();
            });
            SizeRatioChangeRequest = new ActionCommand<double>(ratio => SizeRatio = ratio);
        }

        public ObservableCollection<MeasurementLozengeViewModel> Measurements { get; } = new ObservableCollection<MeasurementLozengeViewModel>();

        public ObservableCollection<string> AvailableLozengeStyleCollection { get; } = EnumChoice.Names<ValueLozengeStyle>();

        public ValueLozengeStyle ValueLozengeStyle => lozengeStyle;

        public string CurrentLozengeStyle
        {
            get => lozengeStyle.ToString();
            set
            {
                if (!SetProperty(ref lozengeStyle, EnumChoice.Parse(value, lozengeStyle)))
                    return;
                RaisePropertyChanged(nameof(ValueLozengeStyle));
                RaisePropertyChanged(nameof(IsCompact));
                RaisePropertyChanged(nameof(IsDetailed));
                RaisePropertyChanged(nameof(IsLarge));
                RaisePropertyChanged(nameof(ResetStatisticsButtonRequired));
                foreach (var measurement in Measurements)
                    measurement.LozengeStyle = lozengeStyle;
            }
        }

        public bool IsCompact => lozengeStyle == ValueLozengeStyle.Minimum;

        public bool IsDetailed => lozengeStyle == ValueLozengeStyle.Summary;

        public bool IsLarge => lozengeStyle == ValueLozengeStyle.Basic;

        public bool ResetStatisticsButtonRequired => lozengeStyle == ValueLozengeStyle.Summary;

        public ICommand ResetAllMeasurementStatisticsCommand { get; }

        /// <summary>
        /// The share of the window's height the grid asks the docked panel for.
        /// </summary>
        public double SizeRatio
        {
            get => sizeRatio;
            private set => SetProperty(ref sizeRatio, value);
        }

        public ICommand SizeRatioChangeRequest { get; }

        /// <summary>
        /// The rulers of the scope views or of the spectrum views, by the name of the view.
        /// </summary>
        public RulersMeasurementViewModel RulersOf(string window) => window == nameof(MeasurementTypes.Spectrum) ? spectrumRulers : scopeRulers;

        public void Add(MeasurementLozengeViewModel measurement)
        {
            measurement.LozengeStyle = lozengeStyle;
            Measurements.Add(measurement);
            if (measured != null)
                measurement.Measure(measured);
        }

        /// <summary>
        /// Takes each measurement on a capture not measured before; one added later is taken on
        /// the last capture measured.
        /// </summary>
        public void Measure(StandInBuffer buffer)
        {
            if (buffer == null || buffer == measured)
                return;
            measured = buffer;
            foreach (var measurement in Measurements)
                measurement.Measure(buffer);
        }

        public void Remove(MeasurementLozengeViewModel measurement)
        {
            if (Measurements.Remove(measurement))
                measurement.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var measurement in Measurements)
                    measurement.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
