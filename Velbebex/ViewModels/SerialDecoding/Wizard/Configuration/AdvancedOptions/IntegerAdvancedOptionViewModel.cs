/*
 * A whole-number option whose commands step the value by one, and whose Round override makes every
 * value whole before the base class clamps it.
 */
using System;
using System.Windows.Input;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>
    /// A whole-number option, stepped by one.
    /// </summary>
    public class IntegerAdvancedOptionViewModel : NumericAdvancedOptionViewModelBase
    {
        public IntegerAdvancedOptionViewModel(SerialOption option) : base(option)
        {
            NextValue = new ActionCommand(() => CurrentValue = Number(Option.Value + 1));
            PreviousValue = new ActionCommand(() => CurrentValue = Number(Option.Value - 1));
        }

        public ICommand NextValue { get; }

        public ICommand PreviousValue { get; }

        /// <summary>
        /// Math.Round uses banker's rounding by default, so 2.5 becomes 2 and 3.5 becomes 4.
        /// </summary>
        protected override double Round(double value) => Math.Round(value);
    }
}
