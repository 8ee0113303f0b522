/*
 * Builds a themed vertical stack showing one MeasurementStack per distinct probe group found in
 * the view model's ProbeGroupRowViewModels. Each group view holds that group's rows and is pinned
 * to the stack's left and right edges, while the stack is pinned to all four edges of this view.
 * Any CollectionChanged on the row collection is observed through Rx on the synchronizer's main
 * scheduler; it empties the stack and rebuilds every group view from the current rows. Disposal
 * removes the constraints, disposes the group views and the stack, and ends the subscription.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.Interfaces.Probes;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Interfaces;
using Velbebex.ViewModels.ChannelOptions.Probes;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace SerialDecodingViews
{
    public class ProbeGroupListView : NSView
    {
        /// <summary>
        /// Resolved from the shared IoC container when the view is constructed; it supplies the
        /// main scheduler and the main-thread dispatch used when rebuilding after collection
        /// changes.
        /// </summary>
        private readonly ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>();
        private readonly ChannelProbeOptionViewModel channelProbeOptionViewModel;
        /// <summary>
        /// Holds the CollectionChanged subscription so that Dispose can end it.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private NSStackView nSStackView;

        public ProbeGroupListView(ChannelProbeOptionViewModel channelProbeOptionViewModel)
        {
            this.channelProbeOptionViewModel = channelProbeOptionViewModel;

            // The stack is created and filled before subscribing, so the change handler always
            // finds nSStackView set when it clears it.
            AddNSStackView();
            AddChannelCollectionChangedEventHandlers();
        }

        private void AddNSStackView()
        {
            // Spacing of 22 puts 22 points between successive group views.
            nSStackView = new ThemedStackView()
            {
                Alignment = NSLayoutAttribute.Left,
                Orientation = NSUserInterfaceLayoutOrientation.Vertical,
                Spacing = 22,
                Distribution = NSStackViewDistribution.Fill
            };
            AddSubview(nSStackView);

            AddConstraints() ;
            AddSubGroupCollectionAndSingleKFactorViews();
            ViewLayoutHelpers.LayoutSubviewsRecursively(this);
        }
        private void AddSubGroupCollectionAndSingleKFactorViews()
        {
            // Distinct keeps first-occurrence order, so rows tagged with groups X, Y, X yield two
            // group views, X then Y.
            var probeGroups = channelProbeOptionViewModel.ProbeGroupRowViewModels
                .Select(g => g.ProbeGroup).Distinct().ToList();

            foreach (var probeGroup in probeGroups)
            {
                AddSubGroupCollectionAndSingleKFactorView(probeGroup, nSStackView);
            }
        }
        private void AddSubGroupCollectionAndSingleKFactorView(ProbeGroup probeGroup, NSStackView nSStackView)
        {
            // Where is deferred, so the query is passed unevaluated and MeasurementStack sees this
            // group's matching rows whenever it enumerates them.
            var probeGroupRows = channelProbeOptionViewModel.ProbeGroupRowViewModels.Where(g=>g.ProbeGroup ==probeGroup);
            // The title is a key built from the enum name; for example, Inputs gives
            // "CommonTerms.Inputs".
            var title = $"CommonTerms.{probeGroup}";
            // Only the Inputs group gets a tooltip key, and every other group passes an empty key.
            var toolTipKey = probeGroup == ProbeGroup.Inputs ? "ContextHelp.ProbesLoadedItem" : "";
            var probeGroupView = new MeasurementStack(probeGroupRows, 22, title, toolTipKey);
            nSStackView.AddArrangedSubview(probeGroupView);
            // Pinning both edges to the stack makes each group view span the stack's full width.
            AddConstraint(NSLayoutConstraint.Create(probeGroupView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, nSStackView, NSLayoutAttribute.Left, 1, 0));
            AddConstraint(NSLayoutConstraint.Create(probeGroupView, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                nSStackView, NSLayoutAttribute.Right, 1, 0));
        }

        private void AddConstraints()
        {
            // The top constant of 1 leaves a 1-point gap above the stack, and the other three
            // edges sit flush.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(nSStackView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(nSStackView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Top, 1, 1),
                NSLayoutConstraint.Create(nSStackView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(nSStackView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Right, 1, 0)
            });
        }
        private void AddChannelCollectionChangedEventHandlers()
        {
            // The add and remove lambdas attach the handler on subscribe and detach it when the
            // subscription is disposed; only the event args are passed on.
            var throttledViewModelItemObserverable = Observable
                .FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                    a => channelProbeOptionViewModel.ProbeGroupRowViewModels.CollectionChanged += a,
                    a => channelProbeOptionViewModel.ProbeGroupRowViewModels.CollectionChanged -= a).Select(p=>p.EventArgs);

            // Every change, whatever its action, rebuilds all group views rather than updating
            // only the affected rows.
            disposables.Add(throttledViewModelItemObserverable
                .ObserveOn(synchronizer.MainScheduler)
                .Subscribe(a =>
            {
                // Index 0 is removed repeatedly because each removal shifts the remaining views
                // down; every removed view is disposed as well.
                while (nSStackView.Views.Count() > 0)
                {
                    var view = nSStackView.Views[0];
                    nSStackView.RemoveView(view);
                    view.Dispose();
                }
                // The rebuild is queued through InvokeOnMainThread after the stack has been
                // emptied.
                synchronizer.InvokeOnMainThread(()=>
                {
                    AddSubGroupCollectionAndSingleKFactorViews();
                });

            }));
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RemoveConstraints(Constraints);
                while (nSStackView.Views.Count() > 0)
                {
                    var view = nSStackView.Views[0];
                    nSStackView.RemoveView(view);
                    view.Dispose();
                }
                nSStackView.Dispose();
                // Ending the subscription detaches the CollectionChanged handler, so later changes
                // no longer reach this view.
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
