/*
 * Builds a collapsible AppKit section. It has a header toggle button, an optional info popover
 * button, and a vertical stack of horizontal rows, each holding up to itemsPerRow views that the
 * view locator creates for the given view models. The constructor builds the layout, hooks the
 * toggle click and culture changes, then applies the initial expanded state. Each toggle flips
 * isExpanded, rewrites the glyph-prefixed localized title, and hides or shows the rows stack while
 * reporting the row count through CountChanged. AddItem and RemoveItem change the content later,
 * keeping the view map and itemCount in step, and Dispose tears everything down once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Measurements;

namespace SerialDecodingViews
{
    public class MeasurementStack : NSStackView, IDisposable
    {
        private const string CollapsedGlyph = "▼";
        private const string ExpandedGlyph = "△";

        /// <summary>
        /// Owns the toggle button, the info button when one exists, and the culture subscription,
        /// so disposing it in Dispose releases them together.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        private ThemedButton3 toggleButton;
        private NSLayoutConstraint toggleButtonWidth;
        private InfoPopoverButton infoButton;
        private bool isDisposed;
        private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>("VelbebexIoC.DefaultInstanceName");
        private ISynchronizer synchronizer = VelbebexIoC.Default.Resolve<ISynchronizer>("VelbebexIoC.DefaultInstanceName");
        private IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
        /// <summary>
        /// Maps each shown view model to its created view so RemoveItem can find it; Dictionary.Add
        /// throws if the same view model instance is added twice.
        /// </summary>
        private readonly Dictionary<ViewModelBase, NSView> views = new Dictionary<ViewModelBase, NSView>();
        private readonly int itemSpacing;
        private readonly int rowSpacing;
        private readonly string resourceKey;
        private readonly int itemsPerRow;
        private bool isExpanded;
        private readonly string infoMessage;
        private NSStackView rowsStack;
        /// <summary>
        /// Number of views actually created and placed, raised by AddView and lowered by
        /// RemoveItem; it drives both HasVisibleItems and AddItem's choice of row.
        /// </summary>
        private int itemCount;
        /// <summary>
        /// Receives the row count as a positive delta when the section expands and as a negative
        /// delta when it collapses. It is still null while the constructor runs, so the initial
        /// state is not reported.
        /// </summary>
        public Action<int> CountChanged;

        public MeasurementStack(IEnumerable<ViewModelBase> vms, int itemSpacing, string resourceKey, string infoMsg = "") : this(vms, itemSpacing, resourceKey, 1, true, 0, infoMsg)
        {
        }

        /// <summary>
        /// itemsPerRow sets how many views share a horizontal row; the shorter overload passes one
        /// per row, expanded, with no row spacing.
        /// </summary>
        public MeasurementStack(IEnumerable<ViewModelBase> vms, int itemSpacing, string resourceKey, int itemsPerRow, bool isExpanded = true, int rowSpacing = 0, string infoMsg = "")
        {
            TranslatesAutoresizingMaskIntoConstraints = false;

            this.itemSpacing = itemSpacing;
            this.rowSpacing = rowSpacing;
            infoMessage = infoMsg;
            Spacing = (nfloat) 5;
            this.isExpanded = isExpanded;
            this.itemsPerRow = itemsPerRow;
            this.resourceKey = resourceKey;
            // BuildLayout must run before AttachHandlers, because it creates the toggle button
            // that AttachHandlers subscribes to and titles.
            this.BuildLayout(vms);
            Orientation = NSUserInterfaceLayoutOrientation.Vertical;
            AttachHandlers();
            ApplyExpandedState();
        }

        /// <summary>
        /// True once at least one item view exists; an empty input, or one where every view model
        /// is disposed, leaves it false.
        /// </summary>
        public bool HasVisibleItems => itemCount > 0;

        private void BuildLayout(IEnumerable<ViewModelBase> viewModels)
        {
            rowsStack = new NSStackView()
            {
                Orientation = NSUserInterfaceLayoutOrientation.Vertical,
                Spacing = (nfloat) rowSpacing
            };
            // Pins the rows stack to this view's left and right edges so every row spans the full
            // width.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(rowsStack,
                    NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    this,
                    NSLayoutAttribute.Left,
                    1,
                    0),
                NSLayoutConstraint.Create(rowsStack,
                    NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal,
                    this,
                    NSLayoutAttribute.Right,
                    1,
                    0),
            });
            // The header is arranged before the rows stack, so it sits above the rows in this
            // vertical stack.
            CreateHeader();
            AddArrangedSubview(rowsStack);
            AddRows(viewModels);
        }

        private void CreateHeader()
        {
            toggleButton = new ThemedButton3()
            {
                BorderWidth = (nfloat) 0,
                Font = AppFonts.SystemFont,
                Alignment = NSTextAlignment.Left,
                Enabled = true
            };
            // Kept in a field because it is only added when an info button is shown; UpdateTitle
            // later sets its constant to fit the title text.
            toggleButtonWidth = NSLayoutConstraint.Create(toggleButton,
                NSLayoutAttribute.Width,
                NSLayoutRelation.Equal,
                1,
                0);
            disposables.Add(toggleButton);
            AddArrangedSubview(toggleButton);
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(toggleButton,
                    NSLayoutAttribute.Height,
                    NSLayoutRelation.Equal,
                    1,
                    22),
                NSLayoutConstraint.Create(toggleButton,
                    NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    this,
                    NSLayoutAttribute.Left,
                    1,
                    0),
            });
            // Without an info message the toggle stretches across the whole width and no info
            // button is created.
            if (string.IsNullOrEmpty(infoMessage))
            {
                AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(toggleButton,
                        NSLayoutAttribute.Right,
                        NSLayoutRelation.Equal,
                        this,
                        NSLayoutAttribute.Right,
                        1,
                        0),
                });
                return;
            }

            infoButton = new InfoPopoverButton(infoMessage, "IconsImages.General_InfoButton_alpha_40x40")
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            // With an info message the toggle is sized to its text, the info button sits directly
            // to its right with a matching bottom and a 22-point height, and the button's right
            // edge may not pass this view's right edge.
            AddConstraints(new[]
            {
                toggleButtonWidth,
                NSLayoutConstraint.Create(toggleButton,
                    NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal,
                    infoButton,
                    NSLayoutAttribute.Left,
                    1,
                    0),
                NSLayoutConstraint.Create(infoButton,
                    NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal,
                    toggleButton,
                    NSLayoutAttribute.Bottom,
                    1,
                    0),
                NSLayoutConstraint.Create(infoButton,
                    NSLayoutAttribute.Height,
                    NSLayoutRelation.Equal,
                    1,
                    22),
                NSLayoutConstraint.Create(infoButton,
                    NSLayoutAttribute.Right,
                    NSLayoutRelation.LessThanOrEqual,
                    this,
                    NSLayoutAttribute.Right,
                    1,
                    0),
            });
            disposables.Add(infoButton);
            AddArrangedSubview(infoButton);
        }

        /// <summary>
        /// Groups the view models into rows in order. Disposed view models are skipped without
        /// taking a slot, so with itemsPerRow 2 and models A, disposed B, C, D the rows hold A and
        /// C, then D.
        /// </summary>
        private void AddRows(IEnumerable<ViewModelBase> viewModels)
        {
            NSStackView row = null;
            NSStackView previousRow = null;
            var num = 0;
            foreach (var viewModelBase in viewModels)
            {
                if (viewModelBase.IsDisposed)
                {
                    continue;
                }

                // A new row starts whenever the running slot number is a multiple of itemsPerRow,
                // e.g. at slots 0, 3 and 6 with three per row.
                if (num%itemsPerRow == 0)
                {
                    row = CreateRow();
                    if (previousRow != null)
                    {
                        // Ties the new row's top to the previous row's bottom plus rowSpacing; the
                        // constraint reads previous.Bottom = row.Top - rowSpacing.
                        AddConstraint(NSLayoutConstraint.Create(previousRow,
                            NSLayoutAttribute.Bottom,
                            NSLayoutRelation.Equal,
                            row,
                            NSLayoutAttribute.Top,
                            1,
                            -rowSpacing));
                    }
                }

                if (row != null)
                {
                    AddView(viewModelBase, row);
                    previousRow = row;
                }

                num += 1;
            }
        }

        private NSStackView CreateRow()
        {
            var nsstackView = new NSStackView
            {
                Orientation = NSUserInterfaceLayoutOrientation.Horizontal,
                Alignment = NSLayoutAttribute.Top,
                Spacing = (nfloat) itemSpacing
            };
            rowsStack.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(nsstackView,
                    NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal,
                    rowsStack,
                    NSLayoutAttribute.Left,
                    1,
                    0),
                NSLayoutConstraint.Create(nsstackView,
                    NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal,
                    rowsStack,
                    NSLayoutAttribute.Right,
                    1,
                    0),
            });
            rowsStack.AddArrangedSubview(nsstackView);
            return nsstackView;
        }

        /// <summary>
        /// Removes the view and lowers itemCount but leaves the rows as they are, so the other
        /// views keep their places. A view model with no entry in the map is ignored.
        /// </summary>
        public void RemoveItem(MeasurementAddViewModel viewModel)
        {
            if (!views.TryGetValue(viewModel, out var view))
            {
                return;
            }

            views.Remove(viewModel);
            view.RemoveFromSuperview();
            view.Dispose();
            itemCount -= 1;
        }

        private void AddView(ViewModelBase viewModel, NSStackView nsStackView)
        {
            // Asks the view locator for a view matching the view model's runtime type, passing the
            // view model as the only argument. A result that is not an NSView leaves the model out
            // without counting it.
            var nsview = viewLocator.CreateView(viewModel.GetType(), new object[]
            {
                viewModel
            }) as NSView;
            if (nsview == null)
            {
                return;
            }

            views.Add(viewModel, nsview);
            // Pins the view's top and bottom to its row so every view takes the row's full height.
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(nsview,
                    NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal,
                    nsStackView,
                    NSLayoutAttribute.Top,
                    1,
                    0),
                NSLayoutConstraint.Create(nsview,
                    NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal,
                    nsStackView,
                    NSLayoutAttribute.Bottom,
                    1,
                    0)
            });
            // Every view is arranged in its row; only group-row views are also stretched to the
            // row's full width.
            nsStackView.AddArrangedSubview(nsview);
            if (nsview is ItemGroupRowView)
            {
                AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(nsview,
                        NSLayoutAttribute.Left,
                        NSLayoutRelation.Equal,
                        nsStackView,
                        NSLayoutAttribute.Left,
                        1,
                        0),
                    NSLayoutConstraint.Create(nsview,
                        NSLayoutAttribute.Right,
                        NSLayoutRelation.Equal,
                        nsStackView,
                        NSLayoutAttribute.Right,
                        1,
                        0),
                });
            }

            itemCount += 1;
        }

        /// <summary>
        /// Appends one view after construction, continuing the same row layout as AddRows.
        /// </summary>
        public void AddItem(MeasurementAddViewModel viewModel)
        {
            // The row is picked from itemCount alone. With three per row and itemCount 4, 4 % 3 =
            // 1, so the view joins the last arranged row; at itemCount 6 a new row is created.
            // After removals the choice follows the lowered count, not how full the last row is.
            NSStackView nsstackView = (itemCount%itemsPerRow == 0)
                ? CreateRow()
                : (rowsStack.ArrangedSubviews[rowsStack.ArrangedSubviews.Length - 1] as NSStackView);
            if (nsstackView == null)
            {
                return;
            }

            AddView(viewModel, nsstackView);
        }

        private void AttachHandlers()
        {
            toggleButton.Clicked += OnToggleClicked;
            disposables.Add(localizer.CultureChanged.Subscribe(OnCultureChanged));
            UpdateTitle();
        }

        /// <summary>
        /// Each click flips the state and reapplies it, which rewrites the title and fires
        /// CountChanged with the matching delta.
        /// </summary>
        private void OnToggleClicked(object sender, EventArgs e)
        {
            isExpanded = !isExpanded;
            ApplyExpandedState();
        }

        private void ApplyExpandedState()
        {
            UpdateTitle();
            if (isExpanded)
            {
                Expand();
                return;
            }

            Collapse();
        }

        private void Collapse()
        {
            // Visibility priority 0 is the stack view's not-visible level, so the rows stack is
            // detached and the section shrinks to its header.
            SetVisibilityPriority(0, rowsStack);
            // Read once into a local so the null check and the call use the same delegate.
            var action = CountChanged;
            if (action == null)
            {
                return;
            }

            action(-CountRows());
        }

        private void Expand()
        {
            // Raises the visibility priority above zero so the rows stack is shown again under the
            // header.
            SetVisibilityPriority(998, rowsStack);
            var action = CountChanged;
            if (action == null)
            {
                return;
            }

            action(CountRows());
        }

        /// <summary>
        /// Counts the rows stack's arranged subviews that are horizontal stack views, which are the
        /// rows made by CreateRow, or nested MeasurementStack instances; anything else is not
        /// counted.
        /// </summary>
        private int CountRows()
        {
            return rowsStack.ArrangedSubviews.Count(view =>
            {
                var stack = view as NSStackView;
                if (stack == null || stack.Orientation != NSUserInterfaceLayoutOrientation.Horizontal)
                {
                    return view is MeasurementStack;
                }

                return true;
            });
        }

        /// <summary>
        /// Skipped after disposal, since the toggle button and constraint it touches have been
        /// released by then.
        /// </summary>
        private void UpdateTitle()
        {
            if (isDisposed)
            {
                return;
            }

            var title = GetTitle();
            // Culture changes may arrive off the main thread, but AppKit controls and constraints
            // must be updated on the main thread.
            synchronizer.InvokeOnMainThread(() =>
            {
                if (!string.IsNullOrEmpty(infoMessage))
                {
                    var nsstringAttributes = new NSStringAttributes()
                    {
                        Font = toggleButton.Font
                    };
                    // The width constraint is only added when an info message exists, so only then
                    // is it resized: the title's drawn width plus 14 points of padding, e.g. 86
                    // points of text gives a 100-point button.
                    toggleButtonWidth.Constant = NSStringDrawing.StringSize(title, nsstringAttributes).Width + 14;
                    NeedsUpdateConstraints = true;
                }

                toggleButton.Title = title;
            });
        }

        /// <summary>
        /// The glyph, a space, then the localized text for resourceKey; it is recomputed on every
        /// toggle and culture change.
        /// </summary>
        private string GetTitle()
        {
            return GetGlyph() + " " + localizer.GetString(resourceKey);
        }

        private string GetGlyph()
        {
            return (!isExpanded) ? CollapsedGlyph : ExpandedGlyph;
        }

        /// <summary>
        /// The isDisposed flag makes repeated calls return immediately, so teardown runs once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            isDisposed = true;
            if (disposing)
            {
                // Iterates a copied list because removing views changes the collection being
                // walked; this detaches the rows from the rows stack.
                foreach (var nsview in rowsStack.Views.ToList())
                {
                    rowsStack.RemoveArrangedSubview(nsview);
                    nsview.RemoveFromSuperview();
                }

                // Then detaches the header, the info button and the rows stack from this stack,
                // again over a copy.
                foreach (var nsview in Subviews.ToList())
                {
                    RemoveArrangedSubview(nsview);
                    nsview.RemoveFromSuperview();
                }

                // The map is copied and cleared before the item views are disposed, so no entry
                // points at a disposed view.
                var value = views.Values.ToArray();
                views.Clear();
                foreach (var itemView in value)
                {
                    itemView.Dispose();
                }

                toggleButton.Clicked -= OnToggleClicked;
                // The click handler is removed first, then the buttons and the culture
                // subscription are released.
                disposables.Dispose();
            }

            base.Dispose(disposing);
        }

        private void OnCultureChanged(CultureInfo culture)
        {
            UpdateTitle();
        }
    }
}
