/*
 * Builds a toolbar button that opens a transient popover for composing one filter on the serial
 * decoding table. The popover holds three labeled controls (column, operator and query argument)
 * plus an Add button. Each control is created through the view locator from the matching child
 * view model of the add view model. Pressing Add, or a change in the query control, runs the view
 * model's Add command and closes the popover. Every subview, localization binding and event
 * subscription goes into one CompositeDisposable, so a single Dispose call tears the whole popover
 * down and detaches every handler.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.Helpers;
using Velbebex.MVVM;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter;

namespace SerialDecodingViews
{
    internal sealed class SerialDecodingFilterAddView : ConstrainedButton
    {
        /// <summary>
        /// Fixed popover size, read from ConstantTable in the constructor and applied as width and
        /// height constraints on the container.
        /// </summary>
        private readonly int popoverWidth;
        private readonly int popoverHeight;
        /// <summary>
        /// Icon size of 20 by 19 points, assigned to ImageSize.
        /// </summary>
        private readonly CGSize buttonSizeDesired;

        private readonly SerialDecodingTableFilterAddViewModel serialDecodingTableFilterAddViewModel;
        /// <summary>
        /// Collects everything this view creates or subscribes to; disposed once in Dispose.
        /// </summary>
        private readonly CompositeDisposable disposable;
        /// <summary>
        /// Resolved from the default IoC container and used to build the three child editor views
        /// from their view models.
        /// </summary>
        private readonly IViewLocator viewLocator;

        public SerialDecodingFilterAddView(SerialDecodingTableFilterAddViewModel serialDecodingTableFilterAddViewModel)
        {
            this.serialDecodingTableFilterAddViewModel = serialDecodingTableFilterAddViewModel;
            disposable = new CompositeDisposable();
            viewLocator = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<IViewLocator>(Velbebex.MVVM.IoC.VelbebexIoC.DefaultInstanceName);
            popoverWidth = ConstantTable.a(98);
            // The order matters: SetupButton builds the popover content, including buttonLink, so
            // SetupButtonEvents can only run after it.
            popoverHeight = ConstantTable.a(65);
            buttonSizeDesired = new CGSize(20, 19);
            SetupButton();
            SetupButtonEvents();
        }

        /// <summary>
        /// The popover's root view, created in SetupContent and hosted by the view controller made
        /// in SetupButton.
        /// </summary>
        private NSView containerView;
        private NSPopover popover;
        /// <summary>
        /// The popover's Add button; it is clicked by the user or through RaiseClicked when the
        /// query changes.
        /// </summary>
        private ThemedButton3 buttonLink;
        /// <summary>
        /// Query editor, held as a field so the QueryChanged handler can be detached during
        /// disposal.
        /// </summary>
        private QuerySetupView popup;

        private void SetupButton()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;
            // The icon is shown left of the localized title at its natural size with no scaling.
            IconName = "IconsImages.SerialDecoding_Filter_104x64";
            ImagePosition = NSCellImagePosition.ImageLeft;
            ImageScaling = NSImageScale.None;
            ImageSize = buttonSizeDesired;
            RoundedCornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge;
            // The Localize binding returns a disposable and is kept so it is released together
            // with the view.
            disposable.Add(this.Localize("SerialDecoding.Filter"));
            Clicked += ShowIconPopover;
            // Detaches the click handler when the composite is disposed, so a disposed button no
            // longer tries to show the popover.
            disposable.Add(System.Reactive.Disposables.Disposable.Create(delegate
            {
                Clicked -= ShowIconPopover;
            }));
            // The content must exist before the view controller is created, because its View is
            // set to containerView.
            SetupContent();
            // NSPopover shows its content through a view controller, so the container view is
            // wrapped in a plain NSViewController.
            NSViewController viewController = new NSViewController();
            viewController.View = containerView;
            disposable.Add(viewController);
            popover = new NSPopover
            {
                Animates = true,
                Behavior = NSPopoverBehavior.Transient
            };
            popover.ContentViewController = viewController;
            disposable.Add(popover);
        }

        private void SetupContent()
        {
            // Themed root view with a one-point border and large rounded corners, painted with the
            // given background and border themes.
            containerView = new ThemedView()
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                CornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge,
                BorderWidth = 1,
                DrawsBackground = true,
                BackgroundTheme = (ThemeArgs)10,
                BorderTheme = (ThemeArgs)8
            };
            disposable.Add(containerView);
            NSView view = null;
            // Caption above the column selector. It is display-only text, non-editable and with no
            // bezel, border or background.
            ThemedTextField2 view3 = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFontMedium
            };
            disposable.Add(view3.Localize("SerialDecoding.FilterField"));
            disposable.Add(view3);
            containerView.AddSubview(view3);
            // The locator must return an NSView for this view model's type; otherwise the as-cast
            // yields null and the next line throws NullReferenceException.
            view = (viewLocator.CreateView(serialDecodingTableFilterAddViewModel.ColumnSetupViewModel.GetType(), serialDecodingTableFilterAddViewModel.ColumnSetupViewModel) as NSView);
            view.TranslatesAutoresizingMaskIntoConstraints = false;
            disposable.Add(view);
            containerView.AddSubview(view);
            ThemedTextField2 view4 = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = true,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFontMedium
            };
            disposable.Add(view4.Localize("SerialDecoding.FilterOperator"));
            disposable.Add(view4);
            containerView.AddSubview(view4);
            // Operator selector built the same way as the column selector, from
            // OperatorSetupViewModel.
            NSView nSView = viewLocator.CreateView(serialDecodingTableFilterAddViewModel.OperatorSetupViewModel.GetType(), serialDecodingTableFilterAddViewModel.OperatorSetupViewModel) as NSView;
            nSView.TranslatesAutoresizingMaskIntoConstraints = false;
            disposable.Add(nSView);
            containerView.AddSubview(nSView);
            // Caption for the argument field; unlike the other two captions it is created with
            // Enabled set to false.
            ThemedTextField2 view5 = new ThemedTextField2
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Enabled = false,
                Editable = false,
                Bezeled = false,
                Bordered = false,
                DrawsBackground = false,
                Alignment = NSTextAlignment.Left,
                Font = AppFonts.SystemFontMedium
            };
            disposable.Add(view5.Localize("SerialDecoding.FilterArgument"));
            disposable.Add(view5);
            containerView.AddSubview(view5);
            // Cast to QuerySetupView rather than NSView because its QueryChanged event is needed;
            // another view type yields null and the next line throws.
            popup = (viewLocator.CreateView(serialDecodingTableFilterAddViewModel.QuerySetupViewModel.GetType(), serialDecodingTableFilterAddViewModel.QuerySetupViewModel) as QuerySetupView);
            popup.TranslatesAutoresizingMaskIntoConstraints = false;
            // A change in the query is routed to the Add button, so committing a query adds the
            // filter without a separate click.
            popup.QueryChanged += OnSelectionChanged;
            disposable.Add(System.Reactive.Disposables.Disposable.Create(delegate
            {
                popup.QueryChanged -= OnSelectionChanged;
            }));
            disposable.Add(popup);
            containerView.AddSubview(popup);
            // buttonLink is added to the container but, unlike the other subviews, is not itself
            // added to the composite; only its localization and click subscription are.
            buttonLink = new ThemedButton3
            {
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            disposable.Add(buttonLink.Localize("CommonTerms.Add"));
            containerView.AddSubview(buttonLink);
            buttonLink.Clicked += OnButtonLinkClicked;
            disposable.Add(System.Reactive.Disposables.Disposable.Create(delegate
            {
                buttonLink.Clicked -= OnButtonLinkClicked;
            }));
            // Lays out three columns left to right (column, operator, query), each a 22-point
            // control with a 15-point caption above it, then the Add button. Columns are 8 points
            // apart, and the first starts 9 points from the left edge. Captions sit 10 points
            // below the container top and align to their control's left edge, and their right edge
            // may not pass the control's right. Control bottoms share one offset from the
            // container bottom, so all four controls line up in a row. The Add button's right edge
            // is also pinned to the container.
            containerView.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, popoverWidth),
                NSLayoutConstraint.Create(containerView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, popoverHeight),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Left, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Left, 1, 9),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Bottom, 1, ConstantTable.a(75)),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(96)),
                NSLayoutConstraint.Create(view, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
                NSLayoutConstraint.Create(view3, NSLayoutAttribute.Top, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Top, 1, 10),
                NSLayoutConstraint.Create(view3, NSLayoutAttribute.Left, NSLayoutRelation.Equal, view, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(view3, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, view, NSLayoutAttribute.Top, 1, ConstantTable.a(99)),
                NSLayoutConstraint.Create(view3, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, view, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(view3, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 15),
                NSLayoutConstraint.Create(nSView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, view, NSLayoutAttribute.Right, 1, 8),
                NSLayoutConstraint.Create(nSView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Bottom, 1, ConstantTable.a(75)),
                NSLayoutConstraint.Create(nSView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(9)),
                NSLayoutConstraint.Create(nSView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
                NSLayoutConstraint.Create(view4, NSLayoutAttribute.Top, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Top, 1, 10),
                NSLayoutConstraint.Create(view4, NSLayoutAttribute.Left, NSLayoutRelation.Equal, nSView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(view4, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, nSView, NSLayoutAttribute.Top, 1, ConstantTable.a(99)),
                NSLayoutConstraint.Create(view4, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, nSView, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(view4, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 15),
                NSLayoutConstraint.Create(popup, NSLayoutAttribute.Left, NSLayoutRelation.Equal, nSView, NSLayoutAttribute.Right, 1, 8),
                NSLayoutConstraint.Create(popup, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Bottom, 1, ConstantTable.a(75)),
                NSLayoutConstraint.Create(popup, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(96)),
                NSLayoutConstraint.Create(popup, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
                NSLayoutConstraint.Create(view5, NSLayoutAttribute.Top, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Top, 1, 10),
                NSLayoutConstraint.Create(view5, NSLayoutAttribute.Left, NSLayoutRelation.Equal, popup, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(view5, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, popup, NSLayoutAttribute.Top, 1, ConstantTable.a(99)),
                NSLayoutConstraint.Create(view5, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, popup, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(view5, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 15),
                NSLayoutConstraint.Create(buttonLink, NSLayoutAttribute.Left, NSLayoutRelation.Equal, popup, NSLayoutAttribute.Right, 1, 8),
                NSLayoutConstraint.Create(buttonLink, NSLayoutAttribute.Right, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Right, 1, ConstantTable.a(81)),
                NSLayoutConstraint.Create(buttonLink, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, containerView, NSLayoutAttribute.Bottom, 1, ConstantTable.a(75)),
                NSLayoutConstraint.Create(buttonLink, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, ConstantTable.a(53)),
                NSLayoutConstraint.Create(buttonLink, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22)
            });
        }

        /// <summary>
        /// Any query change simulates pressing Add, which runs the Add command and closes the
        /// popover.
        /// </summary>
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            buttonLink.RaiseClicked();
        }

        private void OnButtonLinkClicked(object sender, EventArgs e)
        {
            // The command gets a null parameter, so the filter content is taken from the view
            // model's own state. The popover closes only after Execute returns.
            serialDecodingTableFilterAddViewModel.Add.Execute(null);
            popover.Close();
        }

        private void SetupButtonEvents()
        {
            // Binds the Add button to the view model's Add command through AttachObserver; the
            // returned subscription is released with the rest of the composite.
            disposable.Add(buttonLink.AttachObserver(serialDecodingTableFilterAddViewModel.Add));
        }

        private void ShowIconPopover(object sender, EventArgs e)
        {
            // Anchors the popover to the button's full bounds on the MinY edge; the same popover
            // instance is reused on each click.
            popover.Show(Bounds, this, NSRectEdge.MinYEdge);
        }

        /// <summary>
        /// Disposing the composite removes every click and QueryChanged handler and releases the
        /// popover, its controller and the child views before the base cleans up; with disposing
        /// false only the base runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
