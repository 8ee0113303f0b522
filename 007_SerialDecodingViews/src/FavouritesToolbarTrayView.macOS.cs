/*
 * Shows a view model's filtered favourites as a horizontal row of buttons and hides any button
 * that would extend past the tray's visible width. The constructor builds a container holding a
 * stack view, creates a button for each existing item, subscribes to the list's change events and
 * then calls Invalidate on the view model. Add, Remove and Reset events create or tear down
 * buttons through AddView and RemoveView, which share a map from each item to its view and
 * constraints. After each change, and whenever the frame changes or the view is about to draw,
 * SetFavouritesLimit recomputes which buttons are hidden.
 */
using System;
using System.Linq;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Toolbars;
using Velbebex.ViewModels.MoreTools;
using Velbebex.MVVM.Cocoa;
using System.Reactive.Disposables;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace SerialDecodingViews
{
    public class FavouritesToolbarTrayView : NSView
    {
        private readonly FavouritesToolbarTrayViewModel _vm;
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        /// <summary>
        /// Keyed by item instance so RemoveView can find and undo exactly what AddView created;
        /// Dictionary.Add throws if the same instance is added twice.
        /// </summary>
        private readonly Dictionary<MoreToolsViewModelBase, ItemBinding> _viewConstraintsMap = new Dictionary<MoreToolsViewModelBase, ItemBinding>();

        private ThemedView _container;
        private NSStackView _stackView;

        public FavouritesToolbarTrayView(FavouritesToolbarTrayViewModel vm)
        {
            _vm = vm;

            InitialiseView();

            InitialiseEvents();

            // Runs after the handler is attached, so any collection changes it raises are turned
            // into buttons.
            _vm.Invalidate();
        }

        private void InitialiseView()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;

            _container = new ThemedView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                BorderTheme = (ThemeArgs)272,
                BorderWidth = 0,
                CornerRadius = (nfloat)IndicatorStyle.CornerRadiusSmall
            };
            _disposables.Add(_container);

            _stackView = new NSStackView
            {
                Orientation = NSUserInterfaceLayoutOrientation.Horizontal,
                Distribution = NSStackViewDistribution.GravityAreas,
                Spacing = 0,
                Alignment = NSLayoutAttribute.Top,
                TranslatesAutoresizingMaskIntoConstraints = false,
                DetachesHiddenViews = false
            };
            _container.AddSubview(_stackView);
            AddSubview(_container);

            foreach (var moreTool in _vm.FilteredFavouritesList)
            {
                AddView(moreTool);
            }

            // The stack view has no right constraint, so its width follows its buttons; the
            // container's right edge may only reach as far as its LessThanOrEqual constraint
            // against this view allows.
            AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(_stackView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _container, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_stackView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _container, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_stackView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _container, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_container, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(_container, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, -1),
                NSLayoutConstraint.Create(_container, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this, NSLayoutAttribute.Right, 1, 119),
                NSLayoutConstraint.Create(_container, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
            });

            SetFavouritesLimit();
        }

        private void InitialiseEvents()
        {
            _vm.FilteredFavouritesList.CollectionChanged += FilteredFavouritesList_CollectionChanged;
        }

        private void FilteredFavouritesList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (MoreToolsViewModelBase item in e.NewItems)
                    {
                        AddView(item);
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    foreach (MoreToolsViewModelBase item in e.OldItems)
                    {
                        RemoveView(item);
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Keys are copied with ToList because RemoveView deletes from the map while
                    // this loop runs; enumerating the live key collection would throw.
                    foreach (var item in _viewConstraintsMap.Keys.ToList())
                    {
                        RemoveView(item);
                    }

                    _viewConstraintsMap.Clear();
                    break;
            }

            // Move and Replace actions make no view changes here, but visibility is still
            // recomputed.
            SetFavouritesLimit();
        }

        public override void ViewWillDraw()
        {
            base.ViewWillDraw();
            // Frames settle during layout, so visibility is refreshed here and on resize, not only
            // when the list changes.
            SetFavouritesLimit();
        }

        public override void SetFrameSize(CGSize newSize)
        {
            base.SetFrameSize(newSize);
            SetFavouritesLimit();
        }

        private void SetFavouritesLimit()
        {
            // Arranged subview frames are in stack-view coordinates; since the stack view's left
            // edge is pinned to the container's at zero offset, they compare directly with the
            // container width.
            var width = _container.Frame;

            var subviews = _stackView.ArrangedSubviews;
            for (int i = 0; i < subviews.Length; i++)
            {
                var view = subviews[i];
                var frame = view.Frame;

                // For example, with a container 300 wide, a button at x 250 with width 60 has
                // Right 310 and is hidden, while one ending exactly at 300 stays visible.
                view.Hidden = frame.Right > width.Width;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing stops the view model's list from calling into this view; disposing
                // the group disposes the container and every remaining button.
                _vm.FilteredFavouritesList.CollectionChanged -= FilteredFavouritesList_CollectionChanged;
                _disposables.Dispose();
            }
            
            base.Dispose(disposing);
        }

        private void AddView(MoreToolsViewModelBase item)
        {
            // The locator picks a view for the item's runtime type and passes the item as the
            // constructor argument; the result is used as an InfoButtonView.
            var view = _viewLocator.CreateView(item.GetType(), new object[] { item }) as InfoButtonView;

            view.CornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge;

            // Trailing gravity appends each new button after those already in that area, so button
            // order follows add order.
            _stackView.AddView(view, NSStackViewGravity.Trailing);

            var constraints = new[] { NSLayoutConstraint.Create(view, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _stackView, NSLayoutAttribute.Bottom, 1, 0) };

            _stackView.AddConstraints(constraints);

            _disposables.Add(view);

            _viewConstraintsMap.Add(item, new ItemBinding { View = view, Constraints = constraints });
        }

        private void RemoveView(MoreToolsViewModelBase item)
        {
            // Throws KeyNotFoundException if the item was never added.
            var binding = _viewConstraintsMap[item];

            _viewConstraintsMap.Remove(item);
            _stackView.RemoveArrangedSubview(binding.View);
            // Must run before RemoveFromSuperview, because the constraints' owner is reached
            // through Superview.
            binding.View.Superview.RemoveConstraints(binding.Constraints);
            binding.View.RemoveFromSuperview();
            // Taken out of the group first so that disposing the group later does not reach this
            // already disposed view.
            _disposables.Remove(binding.View);
            binding.View.Dispose();
        }

        private struct ItemBinding
        {
            public NSView View;
            public NSLayoutConstraint[] Constraints;
        }
    }
}
