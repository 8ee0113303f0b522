namespace Velbebex.ViewModels.Rulers.Phase.Custom
{
    /// <summary>
    /// The unit written beside custom phase ruler values, at most four characters.
    /// </summary>
    public class PhaseRulersUnitOptionViewModel : PhaseRulersOptionViewModelBase
    {
        private string currentUnit = string.Empty;

        public string CurrentUnit
        {
            get => currentUnit;
            set
            {
                var unit = value ?? string.Empty;
                SetProperty(ref currentUnit, unit.Length > 4 ? unit.Substring(0, 4) : unit);
            }
        }
    }
}
