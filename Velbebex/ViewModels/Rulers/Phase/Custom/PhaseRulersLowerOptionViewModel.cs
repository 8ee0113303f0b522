namespace Velbebex.ViewModels.Rulers.Phase.Custom
{
    /// <summary>
    /// The lower bound of a custom phase ruler span.
    /// </summary>
    public class PhaseRulersLowerOptionViewModel : PhaseRulersBoundaryOptionViewModelBase
    {
        public PhaseRulersLowerOptionViewModel() : base(0)
        {
        }
    }
}
