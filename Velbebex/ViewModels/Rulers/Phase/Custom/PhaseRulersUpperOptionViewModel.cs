namespace Velbebex.ViewModels.Rulers.Phase.Custom
{
    /// <summary>
    /// The upper bound of a custom phase ruler span.
    /// </summary>
    public class PhaseRulersUpperOptionViewModel : PhaseRulersBoundaryOptionViewModelBase
    {
        public PhaseRulersUpperOptionViewModel() : base(360)
        {
        }
    }
}
