using System.Windows.Input;
using Velbebex.Common.Types.Engineering;
using Velbebex.GarraRio.SerialDecoding;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>
    /// A time option shown as one button with its time: selecting it turns the time on, selecting
    /// it again turns it off.
    /// </summary>
    public class AdvancedOptionItemViewModel : AdvancedOptionViewModelBase
    {
        public AdvancedOptionItemViewModel(SerialOption option) : base(option)
        {
            Value = new EngineeringNumber(option.Max, EngineeringUnit.Empty);
            Select = new ActionCommand(() =>
            {
                Option.Value = IsSelected ? Option.Min : Option.Max;
                RaisePropertyChanged(nameof(IsSelected));
            });
        }

        public EngineeringNumber Value { get; }

        public bool IsSelected => Option.Value == Option.Max;

        public ICommand Select { get; }
    }
}
