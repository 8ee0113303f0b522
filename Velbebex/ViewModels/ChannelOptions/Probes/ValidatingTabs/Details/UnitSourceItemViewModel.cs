/*
 * Wraps one ProbeUnitSource as a selectable item. Its Select command hands the item itself to the
 * owner's callback, and the owner sets IsSelected on it and its siblings. Symbol maps the three
 * fixed sources to their unit text and gives null for Custom, whose unit is typed instead.
 */
using System;
using System.Windows.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Details
{
    /// <summary>
    /// One unit source of the probe editor's units, chosen by its button.
    /// </summary>
    public class UnitSourceItemViewModel : ViewModelBase
    {
        private bool isSelected;

        public UnitSourceItemViewModel(ProbeUnitSource source, Action<UnitSourceItemViewModel> choose)
        {
            Source = source;
            // The lambda captures this, so the callback learns which item was pressed without the
            // view passing a command parameter.
            Select = new ActionCommand(() => choose(this));
        }

        public ProbeUnitSource Source { get; }

        public string Name => Source.ToString();

        /// <summary>
        /// The unit this source gives; null for the custom source.
        /// </summary>
        public string Symbol
        {
            get
            {
                switch (Source)
                {
                    case ProbeUnitSource.Volts:
                        return "V";
                    case ProbeUnitSource.Amps:
                        return "A";
                    case ProbeUnitSource.Pascals:
                        return "Pa";
                    default:
                        return null;
                }
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set => SetProperty(ref isSelected, value);
        }

        public ICommand Select { get; }
    }
}
