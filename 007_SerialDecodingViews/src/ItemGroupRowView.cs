/*
 * Builds a vertical two-row view for an item group: a horizontal row of button views made once
 * from the view model's button list, and below it a horizontal row of collapsible views. The
 * collapsible row is torn down and rebuilt whenever the view model's collapsible collection raises
 * a change. The view locator creates each child view from its view model's runtime type, and each
 * row lays its children out edge to edge with Auto Layout constraints. One composite disposable
 * owns the change subscription, both row stacks and the live child views, and is disposed with
 * this view.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AppKit;
using Foundation;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Controls;

namespace SerialDecodingViews
{
    public class ItemGroupRowView : NSStackView
    {
        /// <summary>
        /// Holds the collection subscription, both row stacks and every child view still shown, so
        /// a single Dispose releases them all.
        /// </summary>
        private CompositeDisposable disposables = new CompositeDisposable();

        private NSStackView buttonRowStack;

        private NSStackView collapsibleStack;

        private readonly ItemGroupRowViewModelBase viewModel;

        private readonly IViewLocator viewLocator;

        public ItemGroupRowView(ItemGroupRowViewModelBase viewModel)
        {
            // Maps each child view model's runtime type to a view, passing the view model in as
            // the only constructor argument.
            viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
            TranslatesAutoresizingMaskIntoConstraints = false;
            Orientation = NSUserInterfaceLayoutOrientation.Vertical;
            Spacing = 0f;
            this.viewModel = viewModel;
            // The stacks must exist before subscribing, because the subscription step and the
            // first rebuild both use collapsibleStack.
            CreateStacks();
            SubscribeToCollapsibleChanges();
        }

        private void CreateStacks()
        {
            // Tracks the last placed button view so the next one can be pinned to its right edge.
            NSView previous = null;
            buttonRowStack = new NSStackView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Orientation = NSUserInterfaceLayoutOrientation.Horizontal,
                Spacing = 0f
            };
            AddArrangedSubview(buttonRowStack);
            // Pinning both the left and right edges makes the button row span the full width of
            // this view.
            AddConstraint(NSLayoutConstraint.Create(buttonRowStack, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f));
            AddConstraint(NSLayoutConstraint.Create(buttonRowStack, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f));
            collapsibleStack = new NSStackView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Orientation = NSUserInterfaceLayoutOrientation.Horizontal,
                Spacing = 0f
            };
            AddArrangedSubview(collapsibleStack);
            AddConstraint(NSLayoutConstraint.Create(collapsibleStack, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f));
            AddConstraint(NSLayoutConstraint.Create(collapsibleStack, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f));
            // The button list is read only once here, and no change notification on it is
            // observed, so the button row is built a single time.
            foreach (Velbebex.MVVM.Base.ViewModelBase buttonViewModel in viewModel.ButtonRowViewModels.Current)
            {
                NSView view = viewLocator.CreateView(buttonViewModel.GetType(), new object[1] { buttonViewModel }) as NSView;
                disposables.Add(view);
                buttonRowStack.AddArrangedSubview(view);
                buttonRowStack.AddConstraints(new NSLayoutConstraint[2]
                {
                    NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, buttonRowStack, NSLayoutAttribute.Top, 1f, 0f),
                    NSLayoutConstraint.Create(view, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, buttonRowStack, NSLayoutAttribute.Bottom, 1f, 0f)
                });
                // The first view pins to the row's left edge, and each later view pins to the
                // previous view's right edge, giving a gap-free chain.
                if (previous == null)
                {
                    buttonRowStack.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, buttonRowStack, NSLayoutAttribute.Left, 1f, 0f));
                }
                else
                {
                    buttonRowStack.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, previous, NSLayoutAttribute.Right, 1f, 0f));
                }
                previous = view;
            }
        }

        private void SubscribeToCollapsibleChanges()
        {
            // FromEventPattern attaches the handler on subscribe and detaches it when the
            // subscription is disposed. Any kind of change, whether add, remove or reset, triggers
            // a full rebuild.
            IDisposable subscription = Observable.FromEventPattern<NotifyCollectionChangedEventHandler, object, NotifyCollectionChangedEventArgs>((Action<NotifyCollectionChangedEventHandler>)(handler => ((INotifyCollectionChanged)viewModel.CollapsibleViewModels).CollectionChanged += handler), delegate (NotifyCollectionChangedEventHandler handler)
                {
                    ((INotifyCollectionChanged)viewModel.CollapsibleViewModels).CollectionChanged -= handler;
                })
                .Subscribe(delegate
                    {
                        RebuildCollapsibleViews();
                    });
            disposables.Add(subscription);
            disposables.Add(collapsibleStack);
            disposables.Add(buttonRowStack);
            // The initial build is needed because the event only reports later changes, not the
            // items already present.
            RebuildCollapsibleViews();
        }

        private void RebuildCollapsibleViews()
        {
            // Old views are removed first, so a rebuild never adds duplicates beside stale views.
            ClearCollapsibleViews();
            // Copies the collection into an array so the loop and the count work on one stable set
            // of items.
            Velbebex.MVVM.Base.ViewModelBase[] viewModels = Enumerable.ToArray<Velbebex.MVVM.Base.ViewModelBase>((IEnumerable<Velbebex.MVVM.Base.ViewModelBase>)viewModel.CollapsibleViewModels);
            int count = Enumerable.Count<Velbebex.MVVM.Base.ViewModelBase>(viewModels);
            NSView previous = null;
            for (int i = 0; i < viewModels.Length; i++)
            {
                Velbebex.MVVM.Base.ViewModelBase collapsibleViewModel = viewModels[i];
                NSView view = viewLocator.CreateView(collapsibleViewModel.GetType(), new object[1] { collapsibleViewModel }) as NSView;
                view.TranslatesAutoresizingMaskIntoConstraints = false;
                disposables.Add(view);
                collapsibleStack.AddArrangedSubview(view);
                // The width multiplier shares the row equally among the views. For example, with 4
                // views each is 1/4 = 0.25 of the stack's width. When the collection is empty the
                // loop never runs, so the division is never used.
                collapsibleStack.AddConstraints(new NSLayoutConstraint[3]
                {
                    NSLayoutConstraint.Create(view, NSLayoutAttribute.Width, NSLayoutRelation.Equal, collapsibleStack, NSLayoutAttribute.Width, 1f / (float)count, 0f),
                    NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, collapsibleStack, NSLayoutAttribute.Top, 1f, 0f),
                    NSLayoutConstraint.Create(view, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, collapsibleStack, NSLayoutAttribute.Bottom, 1f, 0f)
                });
                if (previous == null)
                {
                    collapsibleStack.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, collapsibleStack, NSLayoutAttribute.Left, 1f, 0f));
                }
                else
                {
                    collapsibleStack.AddConstraint(NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, previous, NSLayoutAttribute.Right, 1f, 0f));
                }
                previous = view;
            }
            // Pins the last view's right edge to the row, closing the chain. An empty collection
            // adds no constraint and leaves the row empty.
            if (previous != null)
            {
                collapsibleStack.AddConstraint(NSLayoutConstraint.Create(previous, NSLayoutAttribute.Right, NSLayoutRelation.Equal, collapsibleStack, NSLayoutAttribute.Right, 1f, 0f));
            }
        }

        private void ClearCollapsibleViews()
        {
            NSView[] arrangedSubviews = collapsibleStack.ArrangedSubviews;
            for (int i = 0; i < arrangedSubviews.Length; i++)
            {
                NSView view = arrangedSubviews[i];
                view.RemoveFromSuperview();
                // Removing a view from a CompositeDisposable also disposes it, so each cleared
                // view is released here rather than at Dispose.
                if (disposables.Contains(view))
                {
                    disposables.Remove(view);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing the composite detaches the collection handler and disposes the stacks
                // and any remaining child views.
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
