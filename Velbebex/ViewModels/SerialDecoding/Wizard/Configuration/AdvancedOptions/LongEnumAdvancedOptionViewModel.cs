using Velbebex.GarraRio.SerialDecoding;

namespace Velbebex.ViewModels.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    /// <summary>
    /// An option with many choices, picked from a list that can be searched.
    /// </summary>
    public class LongEnumAdvancedOptionViewModel : AdvancedOptionViewModelBase
    {
        public LongEnumAdvancedOptionViewModel(SerialOption option) : base(option)
        {
            AutoCompleteListBoxViewModel = new LongEnumAutoCompleteListBoxViewModel(option);
        }

        public LongEnumAutoCompleteListBoxViewModel AutoCompleteListBoxViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                AutoCompleteListBoxViewModel.Dispose();
            base.Dispose(disposing);
        }
    }
}
