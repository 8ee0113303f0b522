using Velbebex.GarraRio.SerialDecoding;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>
    /// An empty place in the options grid.
    /// </summary>
    public class PlaceholderAdvancedOptionViewModel : AdvancedOptionViewModelBase
    {
        public PlaceholderAdvancedOptionViewModel(SerialOption option) : base(option)
        {
        }
    }
}
