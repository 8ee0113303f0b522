/*
 * Wraps the given rulers in a show-or-hide-all view model and makes its own phase rulers view
 * model. It disposes both with the panel, but not the rulers passed in.
 */
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Graph;
using Velbebex.ViewModels.Rulers;
using Velbebex.ViewModels.Rulers.Phase;

namespace Velbebex.ViewModels.OptionsPanel
{
    /// <summary>
    /// The rulers options: show or hide all rulers, and the phase rulers.
    /// </summary>
    public class RulersOptionsPanelViewModel : ViewModelBase
    {
        public RulersOptionsPanelViewModel(RulersMeasurementViewModel rulers)
        {
            RulersHideShowAllViewModel = new RulersHideShowAllViewModel(rulers);
        }

        public RulersHideShowAllViewModel RulersHideShowAllViewModel { get; }

        /// <summary>
        /// Created by the initializer before the constructor body runs, and without reference to
        /// the rulers argument.
        /// </summary>
        public PhaseRulersViewModel PhaseRulersViewModel { get; } = new PhaseRulersViewModel();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RulersHideShowAllViewModel.Dispose();
                PhaseRulersViewModel.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
