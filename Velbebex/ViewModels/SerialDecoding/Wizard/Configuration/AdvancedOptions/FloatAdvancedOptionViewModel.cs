using System;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>
    /// A number option, stepped by the option's step.
    /// </summary>
    public class FloatAdvancedOptionViewModel : NumericAdvancedOptionViewModelBase
    {
        public FloatAdvancedOptionViewModel(SerialOption option) : base(option)
        {
            Next = new ActionCommand(() => CurrentValue = Number(Option.Value + Option.Step));
            Previous = new ActionCommand(() => CurrentValue = Number(Option.Value - Option.Step));
        }

        /// <summary>
        /// No list of values is offered for this option.
        /// </summary>
        public ISynchronizedCollection<ViewModelBase> PredefinedValues => null;

        public ICommand Next { get; }

        public ICommand Previous { get; }
    }
}
