/*
 * Builds a tabbed view with a strip of icon buttons across the top and, beneath it, a vertically
 * scrolling area that shows the view of the selected item. AddItem makes one button per
 * TabContainerView, records the pair in buttonsByItem and the adding order in visibleItems, and
 * wires the button's click to ItemSelection. ItemSelection is the only place the selection
 * changes: it swaps the item's view into the scroll view's document view, refreshes every button's
 * pressed state and raises ItemActivated. AddItem selects the first item it receives, so that item
 * is shown without a click.
 */
using System;
using AppKit;
using System.Collections.Generic;
using System.Reactive.Linq;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;
using CoreGraphics;

namespace SerialDecodingViews
{
    public partial class ThemedItemView : NSView
    {
        /// <summary>
        /// Extra strip height below the buttons: 10 when padding is requested, otherwise 0.
        /// </summary>
        float textItemPadding;
        /// <summary>
        /// One button per added item; it blocks duplicate adds and lists the buttons whose pressed
        /// state ItemSelection refreshes.
        /// </summary>
        readonly Dictionary<TabContainerView, BaseIconItem> buttonsByItem;
        /// <summary>
        /// Items in adding order, hidden ones included; ActivateItemAt indexes into this list.
        /// </summary>
        IList<TabContainerView> visibleItems;
        /// <summary>
        /// Button and icon size, 50 by 50 with _500Theme and 35 by 35 otherwise; it is also the
        /// default button width.
        /// </summary>
        CGSize toolStripButtonSize;

        readonly ThemedView container;
        readonly NSStackView stackView;
        readonly ResizableView documentView;
        readonly ThemedScrollView scrollView;

        /// <summary>
        /// Theme values fixed in the constructor and handed to each button by AddItem.
        /// </summary>
        readonly ThemeArgs Theme_ToolStripContainerView;
        readonly ThemeArgs Theme_ToolStripStackView;
        readonly ThemeArgs Theme_ToolStripScrollView;
        readonly ThemeArgs Theme_ToolStripSettingsIconView;
        readonly ThemeArgs Theme_ToolStripStackViewBefore;
        readonly ThemeArgs Theme_ToolStripStackViewAfter;

        /// <summary>
        /// View of the currently selected item, removed at the next selection; it stays null until
        /// the first selection, which lets AddItem auto-select its first item.
        /// </summary>
        NSView prevContainer;
        /// <summary>
        /// Added to the scroll view's width to get the document view's width; it is 0 here.
        /// </summary>
        int spacerSelectedItems;
        /// <summary>
        /// Keeps the document view's width tied to the scroll view's width, which matches the
        /// scroll view having no horizontal scroller.
        /// </summary>
        NSLayoutConstraint ContainerRightEdgeConstraint;

        public event Action<TabContainerView> ItemActivated;

        TabContainerView _selectedItem;
        public TabContainerView SelectedItem
        {
            get { return _selectedItem; }
            private set { _selectedItem = value; }
        }

        /// <summary>
        /// Builds the view tree once, with the button container on top and the scroll view filling
        /// the rest. _500Theme picks the button size, and add_textItemPadding controls both the
        /// padding and whether the strip has any height; for example, 35 + 10 gives a 45-point
        /// strip.
        /// </summary>
        public ThemedItemView(bool _500Theme = false, bool add_textItemPadding = true)
        {
            buttonsByItem = new Dictionary<TabContainerView, BaseIconItem>();
            visibleItems = new List<TabContainerView>();

            Theme_ToolStripContainerView = ThemeArgs.ToolStripViewBackground;
            Theme_ToolStripStackView = ThemeArgs.ToolStripViewForeground;
            Theme_ToolStripScrollView = ThemeArgs.ToolStripViewIcon;
            Theme_ToolStripSettingsIconView = ThemeArgs.ToolStripViewDisabled;
            Theme_ToolStripStackViewBefore = ThemeArgs.ToolStripViewIconLeftBackground;
            Theme_ToolStripStackViewAfter = ThemeArgs.ToolStripViewIconRightBackground;

            toolStripButtonSize = _500Theme ? new CGSize(50, 50) : new CGSize(35, 35);

            spacerSelectedItems = 0;
            textItemPadding = add_textItemPadding ? 10f : 0f;

            // Container
            container = new ThemedView
            {
                BackgroundTheme = Theme_ToolStripContainerView,
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            // Container Stack View
            stackView = new NSStackView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Orientation = NSUserInterfaceLayoutOrientation.Horizontal,
                Spacing = 0,
                Alignment = NSLayoutAttribute.Top,
                DetachesHiddenViews = true
            };

            // Container Stack View Contents
            container.AddSubview(stackView);
            // Pins the stack view to all four container edges, so the container's height
            // constraint also sets the stack's height.
            container.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, container, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, container, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, container, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, container, NSLayoutAttribute.Bottom, 1, 0)
            });
            AddSubview(container);

            documentView = new ResizableView
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };

            // Scroll View
            scrollView = new ThemedScrollView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                HasVerticalScroller = true,
                HasHorizontalScroller = false,
                AutohidesScrollers = true,
                DocumentView = documentView,
                Theme = ThemeArgs.ToolStripViewScrollBackground
            };

            // Scroll View Contents
            AddSubview(scrollView);
            // The document view's width is the scroll view's width × 1 + spacerSelectedItems; for
            // example, a 300-point scroll view gives a 300-point document view while the spacer is
            // 0.
            ContainerRightEdgeConstraint = NSLayoutConstraint.Create(documentView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, scrollView, NSLayoutAttribute.Width, 1, spacerSelectedItems);

            // Without the padding the strip has no height: its buttons stay out of sight and the
            // owner picks the page itself through ActivateItemAt.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(container, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(container, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(container, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(container, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, add_textItemPadding ? toolStripButtonSize.Height + textItemPadding : 0),
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, container, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                ContainerRightEdgeConstraint
            });
        }

        public void AddItem(TabContainerView item, float separation = -1f)
        {
            // Adding the same item again does nothing, so it never gets a second button or a
            // second click subscription.
            if (buttonsByItem.ContainsKey(item))
                return;

            visibleItems.Add(item);

            var button = new BaseIconItem()
            {
                Title = string.Empty,
                IconName = item.IconResourceId,
                BorderWidth = 0,
                ImageSize = toolStripButtonSize,
                ImagePosition = NSCellImagePosition.ImageAbove,
                TranslatesAutoresizingMaskIntoConstraints = false,
                BackgroundTheme = Theme_ToolStripContainerView,
                HighlightedBackgroundTheme = Theme_ToolStripStackView,
                TextTheme = Theme_ToolStripScrollView,
                HighlightedTextTheme = Theme_ToolStripSettingsIconView,
                RoundedCornerRadius = IndicatorStyle.CornerRadiusSmall,
                Font = AppFonts.SystemFontSmall
            };

            // The label binding for LabelResourceId is kept in the item's Disposables rather than
            // in this view.
            item.Disposables.Add(button.Localize(item.LabelResourceId));

            // An item with HasScrollbar gets a button drawn in the container background in every
            // state, with transparent text and the icon held highlighted. Its button also gets no
            // click subscription below, so it can only be selected through ActivateItemAt or by
            // being added first.
            if (item.HasScrollbar)
            {
                button.HighlightedBackgroundTheme = Theme_ToolStripContainerView;
                button.BackgroundTheme = Theme_ToolStripContainerView;
                button.DisabledBackgroundTheme = Theme_ToolStripContainerView;
                button.TextTheme = ThemeArgs.Transparent;
                button.HighlightedTextTheme = ThemeArgs.Transparent;
                button.DisabledTextTheme = ThemeArgs.Transparent;
                button.NormalIconState = ThemedIconState.Highlighted;
                button.HighlightedIconState = ThemedIconState.Highlighted;
            }

            buttonsByItem.Add(item, button);

            stackView.AddView(button, NSStackViewGravity.Center);

            // Width rule: a separation above 1 is a fixed width in points (80 gives 80 points).
            // Any value other than the default -1 is a fraction of the stack's width (0.25 gives a
            // quarter). The default -1 uses toolStripButtonSize.Width.
            if (separation > 1f)
            {
                stackView.AddConstraint(NSLayoutConstraint.Create(button, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, separation));
            }
            else if (separation != -1f)
            {
                stackView.AddConstraint(NSLayoutConstraint.Create(button, NSLayoutAttribute.Width, NSLayoutRelation.Equal, stackView, NSLayoutAttribute.Width, separation, 0));
            }
            else
            {
                stackView.AddConstraint(NSLayoutConstraint.Create(button, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, toolStripButtonSize.Width));
            }

            // Because the stack aligns its views to the top, also pinning the bottom stretches
            // each button to the strip's full height.
            stackView.AddConstraint(NSLayoutConstraint.Create(button, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, stackView, NSLayoutAttribute.Bottom, 1, 0));

            if (!item.HasScrollbar)
            {
                // Wraps the Clicked event so that disposing the subscription detaches the handler;
                // the subscription is kept in the item's Disposables.
                item.Disposables.Add(Observable.FromEventPattern<EventHandler, EventArgs>(
                        handler => (sender, e) => handler(sender, e),
                        handler => button.Clicked += handler,
                        handler => button.Clicked -= handler)
                    .Subscribe(_ => ItemSelection(item)));
            }

            // prevContainer is null only before any selection, so only the first item added
            // becomes selected here.
            if (prevContainer == null)
                ItemSelection(item);
        }

        /// <summary>
        /// Selects the item: its view replaces the last one in the scroll view, its button shows
        /// pressed and the others released, and ItemActivated tells the listeners.
        /// </summary>
        private void ItemSelection(TabContainerView item)
        {
            SelectedItem = item;
            // The previous view is removed before the new one is added, so the document view holds
            // one item view at a time; reselecting the current item removes the same view and then
            // adds it back.
            prevContainer?.RemoveFromSuperview();
            prevContainer = item.View;
            documentView.AddSubview(item.View);
            // Every button is updated, so only the selected item's button shows pressed.
            foreach (var pair in buttonsByItem)
            {
                pair.Value.ApplyState(pair.Key == item);
            }
            // Listeners run after the view swap and the button update, so SelectedItem and the
            // shown view already match the item.
            ItemActivated?.Invoke(item);
        }

        /// <summary>
        /// visible is inverted into Hidden, and with DetachesHiddenViews the stack drops hidden
        /// buttons from its layout. The item stays in visibleItems, so indexes used by
        /// ActivateItemAt don't shift. Unknown items are ignored.
        /// </summary>
        public void SetItemHidden(TabContainerView item, bool visible)
        {
            if (buttonsByItem.ContainsKey(item))
            {
                buttonsByItem[item].Hidden = visible == false;
            }
        }

        /// <summary>
        /// The index counts every added item in adding order, hidden ones included; an index at or
        /// past the count is ignored.
        /// </summary>
        public void ActivateItemAt(int itemIndex)
        {
            if (itemIndex < visibleItems.Count)
                ItemSelection(visibleItems[itemIndex]);
        }

        /// <summary>
        /// Unknown items and null or empty titles are ignored; each accepted title adds another
        /// localize binding to the item's Disposables.
        /// </summary>
        public void SetItemTitle(TabContainerView item, string title)
        {
            if (buttonsByItem.TryGetValue(item, out BaseIconItem button))
            {
                if (!string.IsNullOrEmpty(title))
                {
                    item.Disposables.Add(button.Localize(title));
                }
            }
        }

        /// <summary>
        /// The caption becomes the button's icon name and leaves its label untouched; unknown items
        /// and null or empty captions are ignored.
        /// </summary>
        public void SetItemCaption(TabContainerView item, string caption)
        {
            if (buttonsByItem.TryGetValue(item, out BaseIconItem button))
            {
                if (!string.IsNullOrEmpty(caption))
                {
                    button.IconName = caption;
                }
            }
        }

        /// <summary>
        /// On explicit disposal, this disposes the two top-level subviews and then every added item
        /// before the base NSView cleanup runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                container.Dispose();
                scrollView.Dispose();

                // Call Dispose() on Disposable things that live (are owned) by this ToolStrip here.
                foreach (var item in buttonsByItem.Keys)
                    item.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
