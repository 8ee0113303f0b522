/*
 * Shows a boolean option as two opposite states backed by Option.Value, where any nonzero value
 * counts as true; the two commands write 1 or 0 and notify both flags.
 */
using System.Windows.Input;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    public class BoolAdvancedOptionViewModel : AdvancedOptionViewModelBase
    {
        public BoolAdvancedOptionViewModel(SerialOption option) : base(option)
        {
            SetTrue = new ActionCommand(() => Set(true));
            SetFalse = new ActionCommand(() => Set(false));
        }

        /// <summary>
        /// Nonzero counts as true, so a stored 2 reads as true, and Set(true) leaves it as 2.
        /// </summary>
        public bool IsTrue => Option.Value != 0;

        public bool IsFalse => !IsTrue;

        public ICommand SetTrue { get; }

        public ICommand SetFalse { get; }

        private void Set(bool value)
        {
            // An unchanged state returns early, so nothing is written and nothing is raised.
            if (IsTrue == value)
                return;
            Option.Value = value ? 1 : 0;
            RaisePropertyChanged(nameof(IsTrue));
            RaisePropertyChanged(nameof(IsFalse));
        }
    }
}
