/*
 * Holds three child options created once with this object: the lower bound, which starts at 0, the
 * upper bound, which starts at 360, and the unit. Each child has its own IsEnabled, which the
 * owner sets together with this one's.
 */
using Velbebex.ViewModels.Rulers.Phase.Custom;

namespace Velbebex.ViewModels.Rulers.Phase
{
    /// <summary>
    /// The custom span of the phase rulers: lower and upper bounds and the unit.
    /// </summary>
    public class PhaseRulersCustomOptionsViewModel : PhaseRulersOptionViewModelBase
    {
        public PhaseRulersLowerOptionViewModel LowerOptionViewModel { get; } = new PhaseRulersLowerOptionViewModel();

        public PhaseRulersUpperOptionViewModel UpperOptionViewModel { get; } = new PhaseRulersUpperOptionViewModel();

        public PhaseRulersUnitOptionViewModel UnitOptionViewModel { get; } = new PhaseRulersUnitOptionViewModel();

        /// <summary>
        /// This object owns the three children, so it disposes them when disposed explicitly.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                LowerOptionViewModel.Dispose();
                UpperOptionViewModel.Dispose();
                UnitOptionViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
