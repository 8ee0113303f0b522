/*
 * Keeps the value a filter or search compares with, and tells the view which input fits the chosen
 * column. It watches the column picker it is given. When the picked column changes, it announces
 * that the tick and cross buttons, the text box and the box's enabled state may have changed. True
 * and false are stored as bool.TrueString and bool.FalseString, the same text bool.ToString gives,
 * so they match cells made from booleans.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter
{
    /// <summary>
    /// The value a filter or a search looks for: typed, or true or false for a column of ticks
    /// and crosses; it can be given once a column is chosen.
    /// </summary>
    public class SerialDecodingTableFilterQuerySetupViewModel : ViewModelBase
    {
        private readonly SerialDecodingTableFilterColumnSetupViewModel column;
        private readonly IDisposable columnChanges;
        private string query = string.Empty;

        public SerialDecodingTableFilterQuerySetupViewModel(SerialDecodingTableFilterColumnSetupViewModel column)
        {
            this.column = column;
            SetQueryToTrue = new ActionCommand(() => Query = bool.TrueString);
            SetQueryToFalse = new ActionCommand(() => Query = bool.FalseString);
            columnChanges = column.WhenPropertyChanged.Subscribe(name =>
            {
                if (name != nameof(SerialDecodingTableFilterColumnSetupViewModel.Column))
                    return;
                RaisePropertyChanged(nameof(IsMultiStateVisible));
                RaisePropertyChanged(nameof(IsQueryTextBoxVisible));
                RaisePropertyChanged(nameof(IsQueryTextBoxEnabled));
            });
        }

        public string Query
        {
            get => query;
            set
            {
                // Null is stored as empty, so Query is never null. When the value has not changed,
                // the tick and cross states are not announced again.
                if (!SetProperty(ref query, value ?? string.Empty))
                    return;
                RaisePropertyChanged(nameof(QueryIsTick));
                RaisePropertyChanged(nameof(QueryIsCross));
            }
        }

        public bool IsMultiStateVisible => column.Column?.IsBool == true;

        public bool IsQueryTextBoxVisible => !IsMultiStateVisible;

        public bool IsQueryTextBoxEnabled => column.Column != null;

        public bool QueryIsTick => Query == bool.TrueString;

        public bool QueryIsCross => Query == bool.FalseString;

        public ICommand SetQueryToTrue { get; }

        public ICommand SetQueryToFalse { get; }

        /// <summary>
        /// Ends the subscription to the column picker, so that picker stops calling into this
        /// object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                columnChanges.Dispose();
            base.Dispose(disposing);
        }
    }
}
