/*
 * Exposes show-all and hide-all commands over one shared flag, RulersShown on the given
 * RulersMeasurementViewModel, and republishes that flag as two opposite properties for binding.
 * Because it listens to the flag's changes, a change made from anywhere updates both properties.
 * Disposing ends that listening.
 */
using System;
using System.Reactive.Linq;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Graph;

namespace Velbebex.ViewModels.Rulers
{
    /// <summary>
    /// Shows or hides every ruler of the graph.
    /// </summary>
    public class RulersHideShowAllViewModel : ViewModelBase
    {
        private readonly RulersMeasurementViewModel rulers;
        private readonly IDisposable subscription;

        public RulersHideShowAllViewModel(RulersMeasurementViewModel rulers)
        {
            this.rulers = rulers;
            ShowAll = new ActionCommand(() => rulers.RulersShown = true);
            HideAll = new ActionCommand(() => rulers.RulersShown = false);
            // Both derived properties are announced on every RulersShown change, because they only
            // read the shared flag and store nothing of their own.
            subscription = rulers.WhenPropertyChanged
                .Where(p => p == nameof(RulersMeasurementViewModel.RulersShown))
                .Subscribe(_ =>
                {
                    RaisePropertyChanged(nameof(RulersAnyVisible));
                    RaisePropertyChanged(nameof(RulersAllHidden));
                });
        }

        public ICommand ShowAll { get; }

        public ICommand HideAll { get; }

        public bool RulersAnyVisible => rulers.RulersShown;

        public bool RulersAllHidden => !rulers.RulersShown;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                subscription.Dispose();
            base.Dispose(disposing);
        }
    }
}
