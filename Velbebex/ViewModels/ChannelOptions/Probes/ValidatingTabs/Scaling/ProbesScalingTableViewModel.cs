/*
 * Edits a scaling as rows of text pairs, with two prefix indexes into EngineeringNumber.Prefixes
 * that scale all inputs or all outputs at once. Rows come from the probe's ScalingTable, formatted
 * by the equation editor's Format, and Rebuild leaves exactly one empty row last. Each row reports
 * its edits back, so IsTableValid is raised again. The output prefix can step only while an output
 * unit is set. Apply parses the filled rows, multiplies them by their prefix scales and stores
 * them sorted by input.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Scaling
{
    /// <summary>
    /// A probe's scaling as a table of tip voltages and what they read as. The inputs are in the
    /// volts of the input prefix, the outputs in the output unit of the output prefix; each prefix
    /// steps by a thousand. The table always ends with an empty row to type a new pair into; it is
    /// valid with at least two whole pairs, every cell a number and no input twice.
    /// </summary>
    public class ProbesScalingTableViewModel : ViewModelBase
    {
        /// <summary>
        /// Both prefixes start at the unit index, so a stored table is shown and written back at
        /// scale 1.
        /// </summary>
        private int inputPrefix = EngineeringNumber.UnitPrefixIndex;
        private int outputPrefix = EngineeringNumber.UnitPrefixIndex;
        private string outputUnit;

        public ProbesScalingTableViewModel(LibraryProbe probe)
        {
            outputUnit = probe.Unit;
            // A probe without a table gives no rows here; the Rebuild below still adds the empty
            // last row.
            foreach (var pair in probe.ScalingTable ?? Array.Empty<KeyValuePair<double, double>>())
                TableItems.Add(Row(ProbesScalingEquationViewModel.Format(pair.Key), ProbesScalingEquationViewModel.Format(pair.Value)));
            // The step commands stop at the first and last prefix, so the index always stays
            // inside Prefixes.
            IncreaseInputExponent = new ActionCommand(() => InputPrefix++, () => inputPrefix < EngineeringNumber.Prefixes.Length - 1);
            DecreaseInputExponent = new ActionCommand(() => InputPrefix--, () => inputPrefix > 0);
            IncreaseOutputExponent = new ActionCommand(() => OutputPrefix++, () => OutputExponentEnabled && outputPrefix < EngineeringNumber.Prefixes.Length - 1);
            DecreaseOutputExponent = new ActionCommand(() => OutputPrefix--, () => OutputExponentEnabled && outputPrefix > 0);
            RebuildTableRows = new ActionCommand(Rebuild);
            Rebuild();
        }

        public ObservableCollection<ProbeScalingTableRowViewModel> TableItems { get; } = new ObservableCollection<ProbeScalingTableRowViewModel>();

        public string InputExponent => EngineeringNumber.Prefixes[inputPrefix] + "V";

        public string OutputExponent => EngineeringNumber.Prefixes[outputPrefix] + outputUnit;

        public bool OutputExponentEnabled => !string.IsNullOrEmpty(outputUnit);

        public string OutputUnit
        {
            get => outputUnit;
            set
            {
                if (!SetProperty(ref outputUnit, value))
                    return;
                RaisePropertyChanged(nameof(OutputExponent));
                RaisePropertyChanged(nameof(OutputExponentEnabled));
            }
        }

        public bool IsTableValid
        {
            get
            {
                // Empty rows, the last one included, are left out, so a single whole pair plus the
                // empty row is still invalid.
                var filled = TableItems.Where(row => !row.IsEmpty).ToList();
                if (filled.Count < 2 || filled.Any(row => !Parse(row.InputValue, out _) || !Parse(row.OutputValue, out _)))
                    return false;
                // Duplicates are found on parsed values rather than on text, so two texts that
                // parse to the same number count as the same input.
                return filled.Select(row => { Parse(row.InputValue, out var input); return input; }).Distinct().Count() == filled.Count;
            }
        }

        public ICommand IncreaseInputExponent { get; }

        public ICommand DecreaseInputExponent { get; }

        public ICommand IncreaseOutputExponent { get; }

        public ICommand DecreaseOutputExponent { get; }

        /// <summary>
        /// Drops the empty rows and ends the table with one empty row.
        /// </summary>
        public ICommand RebuildTableRows { get; }

        public void Apply(LibraryProbe probe)
        {
            // Each prefix step is a factor of 1000 away from the unit index. One step above gives
            // inputScale 1000, so a typed 2 is stored as 2000; one step below gives 0.001.
            var inputScale = Math.Pow(1000, inputPrefix - EngineeringNumber.UnitPrefixIndex);
            var outputScale = Math.Pow(1000, outputPrefix - EngineeringNumber.UnitPrefixIndex);
            // Empty rows are skipped, and the pairs are sorted by scaled input whatever order they
            // were typed in.
            probe.ScalingTable = TableItems.Where(row => !row.IsEmpty).Select(row =>
            {
                Parse(row.InputValue, out var input);
                Parse(row.OutputValue, out var output);
                return new KeyValuePair<double, double>(input * inputScale, output * outputScale);
            }).OrderBy(pair => pair.Key).ToList();
        }

        private int InputPrefix
        {
            get => inputPrefix;
            set
            {
                // No change check is needed here: only the step commands set this value, and their
                // can-execute guards keep each step in range.
                inputPrefix = value;
                RaisePropertyChanged(nameof(InputExponent));
                ((ActionCommand)IncreaseInputExponent).RaiseCanExecuteChanged();
                ((ActionCommand)DecreaseInputExponent).RaiseCanExecuteChanged();
            }
        }

        private int OutputPrefix
        {
            get => outputPrefix;
            set
            {
                outputPrefix = value;
                RaisePropertyChanged(nameof(OutputExponent));
                ((ActionCommand)IncreaseOutputExponent).RaiseCanExecuteChanged();
                ((ActionCommand)DecreaseOutputExponent).RaiseCanExecuteChanged();
            }
        }

        private static bool Parse(string text, out double value) => ProbesScalingEquationViewModel.Parse(text, out value);

        /// <summary>
        /// Every row reports its edits through this callback, so a change in any cell raises the
        /// table's IsTableValid again.
        /// </summary>
        private ProbeScalingTableRowViewModel Row(string input, string output) =>
            new ProbeScalingTableRowViewModel(input, output, row => RaisePropertyChanged(nameof(IsTableValid)), Delete);

        private void Rebuild()
        {
            // Filled rows keep their order. Every empty row is removed and disposed, then one
            // empty row is appended, so rows 1, empty, 3, empty become 1, 3, empty.
            foreach (var row in TableItems.Where(row => row.IsEmpty).ToList())
            {
                TableItems.Remove(row);
                row.Dispose();
            }
            TableItems.Add(Row(string.Empty, string.Empty));
            MarkLastRow();
        }

        private void Delete(ProbeScalingTableRowViewModel row)
        {
            // This is reached only through a row's DeleteRow, whose can-execute is false on the
            // last row, so the empty last row stays.
            TableItems.Remove(row);
            row.Dispose();
            MarkLastRow();
        }

        private void MarkLastRow()
        {
            // Every row is re-marked, because adding or removing a row can change which one is
            // last.
            foreach (var row in TableItems)
                row.IsNotLastRow = row != TableItems[TableItems.Count - 1];
            RaisePropertyChanged(nameof(IsTableValid));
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
