/*
 * Presents the filter operator-setup view model as an AutoCompleteButton using the base
 * constructor's defaults, and owns a CompositeDisposable that is released when the control is
 * disposed.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter;
using Velbebex.MVVM;
using Velbebex.MVVM.Cocoa;

namespace SerialDecodingViews
{
    internal sealed class FilterOperatorSelector : AutoCompleteButton
    {
        private readonly CompositeDisposable disposable = new CompositeDisposable();

        public FilterOperatorSelector(SerialDecodingTableFilterOperatorSetupViewModel serialDecodingTableFilterOperatorSetupViewModel)
            : base(serialDecodingTableFilterOperatorSetupViewModel)
        {
        }

        /// <summary>
        /// Mirrors a boolean selection state straight into the button's Enabled flag.
        /// </summary>
        private void OnComboBoxSelectionChanged(bool enabled)
        {
            base.Enabled = enabled;
        }

        /// <summary>
        /// Owned disposables are released first, then the base cleans up; when disposing is false
        /// only the base runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
