/*
 * Row view for a single probe group row; its base is built from the row's view model. When the row
 * has a K factor, the view locator creates a view for the K factor view model's type, which is
 * added as an arranged subview and stretched to the row's full height. The view model is
 * invalidated once construction finishes, and the K factor view is disposed together with the row.
 */
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.ChannelOptions.Probes;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using Velbebex.MVVM.Interfaces;
using Velbebex.Interfaces.Probes;
using Foundation;

namespace SerialDecodingViews
{
    public class ProbeGroupRowView :ItemGroupRowView
    {
        private readonly ProbeGroupRowViewModel probeGroupRowViewModel;
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
        private NSView subView;

        public ProbeGroupRowView(ProbeGroupRowViewModel probeGroupRowViewModel) : base(probeGroupRowViewModel)
        {
            this.probeGroupRowViewModel = probeGroupRowViewModel;

            // Only K-factor rows get a subView; for all other rows it stays null, which Dispose
            // checks for.
            if (probeGroupRowViewModel.HasKFactor)
            {
                AddSingleKFactorView();
            }
            // Runs after the optional K factor view has been added.
            probeGroupRowViewModel.Invalidate();
        }

        private void AddSingleKFactorView()
        {
             // The lookup is keyed by the view model's runtime type, so a derived type selects its
             // own view; the result is cast with as.
             subView= viewLocator.CreateView(probeGroupRowViewModel.ProbeKFactorViewModel.GetType(),
                probeGroupRowViewModel.ProbeKFactorViewModel) as NSView;
            // Turning off the autoresizing mask means only the explicit top and bottom constraints
            // below position the view, and no mask-derived constraints compete with them.
            subView.TranslatesAutoresizingMaskIntoConstraints = false;
            AddArrangedSubview(subView);
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(subView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(subView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
            });
        }

        
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Guards the case where no K factor view was created.
                if (subView != null)
                {
                    subView.Dispose();
                }
            }
            base.Dispose(disposing);
        }
    }
}
