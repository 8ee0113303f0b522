using System;
using System.Collections.Generic;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Dialogs.ProbeMismatch
{
    /// <summary>
    /// Tells that channels' probes differ from those expected of them, one item a channel. Run
    /// goes on with the given action despite the mismatch; Cancel does not. Either finishes the
    /// dialog.
    /// </summary>
    public class ProbeMismatchDialogViewModel : MessageViewModelBase
    {
        private bool showOnlyForBncProbes;

        public ProbeMismatchDialogViewModel(IEnumerable<ProbeMismatchItemViewModel> items, Action run)
        {
            foreach (var item in items)
                MismatchItemList.Add(item);
            Run = new ActionCommand(() =>
            {
                if (HasFinished)
                    return;
                run?.Invoke();
                Finish();
            });
            Cancel = new ActionCommand(Finish);
        }

        public ISynchronizedCollection<ProbeMismatchItemViewModel> MismatchItemList { get; } = new SynchronizedCollection<ProbeMismatchItemViewModel>();

        /// <summary>
        /// Whether the dialog is to be shown only when the mismatched probes are BNC probes.
        /// </summary>
        public bool ShowOnlyForBncProbes
        {
            get => showOnlyForBncProbes;
            set => SetProperty(ref showOnlyForBncProbes, value);
        }

        public ICommand Run { get; }

        public ICommand Cancel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var item in MismatchItemList)
                    item.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
