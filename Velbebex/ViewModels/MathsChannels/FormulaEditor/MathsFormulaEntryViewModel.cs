/*
 * Edits a maths channel's formula in place, through a selection range. Insert, Backspace and the
 * clear command all go through Replace. Replace clamps the range to the formula, splices in the
 * new text, puts the caret just after it and writes the result back to the channel. Validity is
 * worked out again from the formula on each read.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor
{
    /// <summary>
    /// The formula being edited and the selection in it: items insert at the selection,
    /// backspace removes the selection or the character before the caret, clear empties it.
    /// </summary>
    public class MathsFormulaEntryViewModel : ViewModelBase
    {
        private readonly MathsChannelOptionsViewModel channel;
        private int selectionStart;
        private int selectionLength;

        public MathsFormulaEntryViewModel(MathsChannelOptionsViewModel channel)
        {
            this.channel = channel;
            // The caret starts at the end of the existing formula with nothing selected, so the
            // first insert appends.
            selectionStart = channel.Formula.Length;
            ClearFormulaCommand = new ActionCommand(() => Replace(0, Formula.Length, string.Empty));
            BackspaceCommand = new ActionCommand(Backspace);
        }

        public string Formula
        {
            get => channel.Formula;
            set
            {
                if (channel.Formula == value)
                    return;
                // A null value is stored as empty, so the Substring calls in Replace get a string.
                // IsFormulaValid is raised too because it is computed from the formula.
                channel.Formula = value ?? string.Empty;
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsFormulaValid));
            }
        }

        public int SelectionStart
        {
            get => selectionStart;
            set => SetProperty(ref selectionStart, value);
        }

        public int SelectionLength
        {
            get => selectionLength;
            set => SetProperty(ref selectionLength, value);
        }

        public bool IsFormulaValid => MathsFormula.IsValid(Formula);

        public ICommand ClearFormulaCommand { get; }

        public ICommand BackspaceCommand { get; }

        /// <summary>
        /// Puts the text in place of the selection, with the caret after it.
        /// </summary>
        public void Insert(string text)
        {
            Replace(SelectionStart, SelectionLength, text);
        }

        private void Backspace()
        {
            // A selection is deleted whole. With no selection the character before the caret goes,
            // and at position 0 nothing happens.
            if (SelectionLength > 0)
                Replace(SelectionStart, SelectionLength, string.Empty);
            else if (SelectionStart > 0)
                Replace(SelectionStart - 1, 1, string.Empty);
        }

        private void Replace(int start, int length, string text)
        {
            // Clamping keeps Substring in bounds even if the bound selection is stale: with
            // formula "A+B", start 5 and length 2 become start 3 and length 0, so the text is
            // appended.
            start = Math.Max(0, Math.Min(start, Formula.Length));
            length = Math.Max(0, Math.Min(length, Formula.Length - start));
            var formula = Formula.Substring(0, start) + text + Formula.Substring(start + length);
            // The selection collapses to a caret just after the new text: inserting "sin(" at 2
            // leaves the caret at 6.
            SelectionLength = 0;
            SelectionStart = start + text.Length;
            Formula = formula;
        }
    }
}
