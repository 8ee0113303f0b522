/*
 * Edits a linear scaling as two text fields, gradient and offset, each parsed as an engineering
 * number with no unit. Three example rows at -1, 0 and 1 volt show gradient·x + offset in the
 * output unit. Every change of a field or of the unit recomputes the examples, and a field change
 * also raises that field's validity and IsValid. Parse and Format are shared with the table editor
 * and its rows, so both editors read and write numbers the same way. Apply writes the parsed pair
 * and clears any scaling table.
 */
using System.Collections.ObjectModel;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling
{
    /// <summary>
    /// A probe's scaling as y = gradient·x + offset, typed as numbers (with SI prefixes), and a
    /// few examples of tip voltages and what they read as under it.
    /// </summary>
    public class ProbesScalingEquationViewModel : ViewModelBase
    {
        private static readonly double[] ExampleInputs = { -1, 0, 1 };
        private string gradient;
        private string offset;
        private string outputUnit;

        public ProbesScalingEquationViewModel(LibraryProbe probe)
        {
            // Each row keeps its numeric input for the calculation and a formatted volt label for
            // display; the label is made once here, because the inputs never change.
            foreach (var input in ExampleInputs)
                TableItems.Add(new ProbeScalingExampleTableRowViewModel(input, new EngineeringNumber(input, EngineeringUnit.Volts).ToString(3, true, true)));
            gradient = Format(probe.Scale);
            offset = Format(probe.Offset);
            outputUnit = probe.Unit;
            UpdateExamples();
        }

        public ObservableCollection<ProbeScalingExampleTableRowViewModel> TableItems { get; } = new ObservableCollection<ProbeScalingExampleTableRowViewModel>();

        public string Gradient
        {
            get => gradient;
            set => SetText(ref gradient, value, nameof(GradientValid));
        }

        public string Offset
        {
            get => offset;
            set => SetText(ref offset, value, nameof(OffsetValid));
        }

        public bool GradientValid => Parse(gradient, out _);

        public bool OffsetValid => Parse(offset, out _);

        public bool IsValid => GradientValid && OffsetValid;

        public string OutputUnit
        {
            get => outputUnit;
            set
            {
                if (SetProperty(ref outputUnit, value))
                    UpdateExamples();
            }
        }

        /// <summary>
        /// Raises the examples' values too: the table binds its rows before they are raised.
        /// </summary>
        public override void Invalidate()
        {
            base.Invalidate();
            foreach (var row in TableItems)
                row.Invalidate();
        }

        public void Apply(LibraryProbe probe)
        {
            Parse(gradient, out var g);
            Parse(offset, out var o);
            probe.Scale = g;
            probe.Offset = o;
            probe.ScalingTable = null;
        }

        internal static bool Parse(string text, out double value)
        {
            // The out value is zeroed first, so it is 0 whenever the text does not parse.
            value = 0;
            if (!EngineeringNumber.TryParse(text, out var number, EngineeringUnit.Empty))
                return false;
            value = number.Value;
            return true;
        }

        internal static string Format(double value) => new EngineeringNumber(value, EngineeringUnit.Empty).ToString(0, false, true);

        private void SetText(ref string field, string value, string validityName, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // An unchanged text, including null written over an empty one, raises nothing and
            // leaves the examples as they are.
            if (!SetProperty(ref field, value ?? string.Empty, propertyName))
                return;
            RaisePropertyChanged(validityName);
            RaisePropertyChanged(nameof(IsValid));
            UpdateExamples();
        }

        private void UpdateExamples()
        {
            // Using & rather than && makes both Parse calls run, so g and o are both assigned
            // before use. For example, gradient 10 and offset 1 give rows of -9, 1 and 11, each
            // followed by the unit; if either text fails to parse, every row shows empty.
            var valid = Parse(gradient, out var g) & Parse(offset, out var o);
            foreach (var row in TableItems)
                row.OutputValue = valid ? Format(g * row.Input + o) + " " + outputUnit : string.Empty;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var row in TableItems)
                    row.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
