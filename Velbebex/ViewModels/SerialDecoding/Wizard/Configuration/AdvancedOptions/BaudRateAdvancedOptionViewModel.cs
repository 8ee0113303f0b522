using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>
    /// The baud rate: any rate within the limits, stepped through the engine's preset rates.
    /// </summary>
    public class BaudRateAdvancedOptionViewModel : NumericAdvancedOptionViewModelBase
    {
        public BaudRateAdvancedOptionViewModel(SerialOption option) : base(option)
        {
            Next = new ActionCommand(() => CurrentValue = Number(Option.Presets.Where(p => p > Option.Value).DefaultIfEmpty(Option.Max).First()));
            Previous = new ActionCommand(() => CurrentValue = Number(Option.Presets.Where(p => p < Option.Value).DefaultIfEmpty(Option.Min).Last()));
        }

        /// <summary>
        /// The presets are stepped through, not offered as a list.
        /// </summary>
        public ISynchronizedCollection<ViewModelBase> PredefinedValues => null;

        public ICommand Next { get; }

        public ICommand Previous { get; }
    }
}
