/*
 * Builds a tab panel with a read-only localised title above a child view. The child view is
 * created by a view locator resolved from the IoC container, using the view model's
 * GroupPinsViewModel. The child sits inside a plain wrapper view and the title inside a plain top
 * container, and both containers are inset 9 points from the left. The constructor builds and lays
 * out the controls, then localises the title, then calls the view model's Invalidate. The title
 * field, the located child view and the localisation subscription are kept in one
 * CompositeDisposable that is released on dispose.
 */
using AppKit;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.DigitalChannels.Tabs;
using System.Reactive.Disposables;


namespace SerialDecodingViews
{
    public class DigitalGroupChannelTabView : NSView
    {
        private readonly DigitalGroupChannelTabViewModel _viewModel;

        private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();
        /// <summary>
        /// Resolved by name from the default container as a field initialiser, so it is ready
        /// before the constructor body builds the child view.
        /// </summary>
        private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

        // Controls
        private ThemedTextField2 m_titleTextBox;

        public DigitalGroupChannelTabView(DigitalGroupChannelTabViewModel viewModel)
        {
            _viewModel = viewModel;

            // This must come before SetUpLocalisation, which uses the m_titleTextBox created here.
            SetUpAndCreateControls();

            SetUpLocalisation();

            // Called last, after the child view and the title localisation both exist.
            _viewModel.Invalidate();
        }

        private void SetUpAndCreateControls()
        {
            TranslatesAutoresizingMaskIntoConstraints = false;

            // A plain container holding only the title; unlike the title, it is not placed in the
            // composite disposable.
            var topInfoView = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };
            AddSubview(topInfoView);

            m_titleTextBox = new ThemedTextField2()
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
            _compositeDisposable.Add(m_titleTextBox);
            topInfoView.AddSubview(m_titleTextBox);

            // The locator picks the view from the runtime type of GroupPinsViewModel and hands it
            // that same instance. The result must be an NSView, because the lines below set
            // properties on it and add it as a subview.
            var digitalPortsListView = _viewLocator.CreateView(_viewModel.GroupPinsViewModel.GetType(), _viewModel.GroupPinsViewModel) as NSView;
            // Adding the child here ties its lifetime to this tab, so disposing the tab disposes
            // the located view.
            _compositeDisposable.Add(digitalPortsListView);
            digitalPortsListView.TranslatesAutoresizingMaskIntoConstraints = false;

            // The constraints below pin the child to the wrapper's edges with a 5-point top inset,
            // and pin the wrapper 9 points in from this view's left.
            var wrapperView = new NSView() { TranslatesAutoresizingMaskIntoConstraints = false };
            wrapperView.AddSubview(digitalPortsListView);

            AddSubview(wrapperView);

            // Vertically, the title area starts 10 points below the top, and the wrapper runs from
            // the title area's bottom to this view's bottom. The child starts 5 points inside the
            // wrapper, so the list begins at 10 + the title area's height + 5 points from the top.
            // The title field is a fixed 15 points tall at the title area's top and may be
            // narrower than it. The title area's bottom may not pass below the wrapper's bottom.
            AddConstraints(new[] {
                // top info View
                NSLayoutConstraint.Create(topInfoView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 10),
                NSLayoutConstraint.Create(topInfoView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 9),
                NSLayoutConstraint.Create(topInfoView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(topInfoView, NSLayoutAttribute.Bottom, NSLayoutRelation.LessThanOrEqual, wrapperView, NSLayoutAttribute.Bottom, 1, 0),

                // top info View Text Box
                NSLayoutConstraint.Create(m_titleTextBox, NSLayoutAttribute.Top, NSLayoutRelation.Equal, topInfoView, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(m_titleTextBox, NSLayoutAttribute.Left, NSLayoutRelation.Equal, topInfoView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(m_titleTextBox, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, topInfoView, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(m_titleTextBox, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 15),
                
                // digital port list View wrapper View
                NSLayoutConstraint.Create(digitalPortsListView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, wrapperView, NSLayoutAttribute.Top, 1, 5),
                NSLayoutConstraint.Create(digitalPortsListView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, wrapperView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(digitalPortsListView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, wrapperView, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(digitalPortsListView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, wrapperView, NSLayoutAttribute.Bottom, 1, 0),

                // wrapper View
                NSLayoutConstraint.Create(wrapperView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, topInfoView, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(wrapperView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 9),
                NSLayoutConstraint.Create(wrapperView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(wrapperView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
            });
        }

        /// <summary>
        /// The returned disposable is kept, so the title's localisation subscription ends with the
        /// tab.
        /// </summary>
        private void SetUpLocalisation()
        {
            _compositeDisposable.Add(m_titleTextBox.Localize("DigitalPorts.AddAndArrangeChannels"));
        }

        protected override void Dispose(bool disposing)
        {
            // Only the explicit dispose path releases the title, the located child view and the
            // subscription; with disposing false only the base class runs.
            if (disposing)
            {
                _compositeDisposable.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
