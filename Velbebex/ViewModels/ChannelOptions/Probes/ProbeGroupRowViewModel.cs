using System.Collections.Generic;
using Velbebex.Interfaces.Probes;
using Velbebex.ViewModels.Controls;

namespace Velbebex.ViewModels.ChannelOptions.Probes
{
    /// <summary>
    /// One section of a channel's probe list: its probe kinds, the probes of the kind opened, and
    /// the k-factor of the section's custom probe.
    /// </summary>
    public class ProbeGroupRowViewModel : ItemGroupRowViewModelBase
    {
        private readonly IEnumerable<ProbeParentButtonViewModelBase> parents;

        public ProbeGroupRowViewModel(ProbeGroup probeGroup, IEnumerable<ProbeParentButtonViewModelBase> parents, ProbeKFactorViewModel kFactor)
            : base(parents)
        {
            ProbeGroup = probeGroup;
            this.parents = parents;
            ProbeKFactorViewModel = kFactor;
        }

        public ProbeGroup ProbeGroup { get; }

        public bool HasKFactor => ProbeKFactorViewModel != null;

        public ProbeKFactorViewModel ProbeKFactorViewModel { get; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var parent in parents)
                    parent.Dispose();
                foreach (var child in CollapsibleViewModels)
                    child.Dispose();
                ProbeKFactorViewModel?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
