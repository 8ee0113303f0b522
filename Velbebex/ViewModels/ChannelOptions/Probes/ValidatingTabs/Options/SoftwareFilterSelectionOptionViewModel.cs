/*
 * Lists one item for every ProbeSoftwareFilter value and keeps exactly one of them marked. Each
 * item's command writes its filter to Selected, and the setter then re-marks all items so that
 * only the matching one has IsSelected set. Disposing this object disposes every item.
 */
using System;
using Velbebex.Common.Types.Collections;
using Velbebex.GarraRio.Reactive.Probes;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ChannelOptions.Probes.ValidatingTabs.Options
{
    /// <summary>
    /// The software filters a probe can apply, one of them chosen.
    /// </summary>
    public class SoftwareFilterSelectionOptionViewModel : ViewModelBase
    {
        private ProbeSoftwareFilter selected;

        public SoftwareFilterSelectionOptionViewModel(ProbeSoftwareFilter selected)
        {
            foreach (ProbeSoftwareFilter filter in Enum.GetValues(typeof(ProbeSoftwareFilter)))
                SoftwareFilters.Add(new SoftwareFilterSelectionItemViewModel(filter, f => Selected = f));
            // The field is set directly rather than through Selected, so no change notification is
            // raised during construction; Mark is called by hand instead.
            this.selected = selected;
            Mark();
        }

        public ISynchronizedCollection<SoftwareFilterSelectionItemViewModel> SoftwareFilters { get; } = new SynchronizedCollection<SoftwareFilterSelectionItemViewModel>();

        public ProbeSoftwareFilter Selected
        {
            get => selected;
            set
            {
                // Choosing the filter that is already chosen changes nothing and skips re-marking.
                if (SetProperty(ref selected, value))
                    Mark();
            }
        }

        private void Mark()
        {
            foreach (var item in SoftwareFilters)
                item.IsSelected = item.Filter == selected;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var item in SoftwareFilters)
                    item.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
