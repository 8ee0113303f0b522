/*
 * Builds a themed options panel for digital channels with two stacked sections: a port section (a
 * pins view above a threshold view) and a group section (a separator above a create-group view).
 * Each child view is made by the view locator from a child view model exposed by the panel's view
 * model. Every view created here is added to one CompositeDisposable, and the panel disposes it
 * when it is disposed. The constructor builds the subviews first, then sets the title, and calls
 * Invalidate on the view model last.
 */
using AppKit;
using System.Reactive.Disposables;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.OptionsPanel;

namespace SerialDecodingViews
{
    public class DigitalChannelsPanelView : ThemedTextView
    {
        /// <summary>
        /// Source of all three child view models and of the port name used as the panel title.
        /// </summary>
        private readonly DigitalChannelsOptionsPanelViewModel viewModel;
        /// <summary>
        /// Kept as a field with its concrete type, unlike the other child views, which are held
        /// only as locals.
        /// </summary>
        private DigitalPortThresholdView thresholdView;
        /// <summary>
        /// Owns the pins, threshold, separator and create-group views, so that a single Dispose
        /// call releases all of them.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();
        /// <summary>
        /// Resolved by field initialization, which runs before the constructor body, so the locator
        /// is ready when SetupSubviews runs.
        /// </summary>
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");

        public DigitalChannelsPanelView(DigitalChannelsOptionsPanelViewModel viewModel)
        {
            this.viewModel = viewModel;

            SetupSubviews();
            SetupLabel();
            // Runs only after the child views and the title exist, so the view model is refreshed
            // against a fully built panel.
            this.viewModel.Invalidate();
        }

        private void SetupSubviews()
        {
            var portView = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };
            var groupView = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };
            ContentView.AddSubview(portView);
            ContentView.AddSubview(groupView);

            // The two containers are stacked vertically with 9pt side insets. groupView starts
            // exactly at portView's bottom, and groupView's bottom is only capped by ContentView's
            // bottom, which leaves any spare height below it.
            ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(portView, NSLayoutAttribute.Top,  NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1.0f, 0f),
                NSLayoutConstraint.Create(portView, NSLayoutAttribute.Left,  NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1.0f, 9f),
                NSLayoutConstraint.Create(portView, NSLayoutAttribute.Right,  NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1.0f, -9f),
                NSLayoutConstraint.Create(portView, NSLayoutAttribute.Bottom,  NSLayoutRelation.LessThanOrEqual, groupView, NSLayoutAttribute.Top, 1.0f, 0f),
                NSLayoutConstraint.Create(groupView, NSLayoutAttribute.Top,  NSLayoutRelation.Equal, portView, NSLayoutAttribute.Bottom, 1.0f, 0f),
                NSLayoutConstraint.Create(groupView, NSLayoutAttribute.Left,  NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1.0f, 9f),
                NSLayoutConstraint.Create(groupView, NSLayoutAttribute.Right,  NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1.0f, -9f),
                NSLayoutConstraint.Create(groupView, NSLayoutAttribute.Bottom,  NSLayoutRelation.LessThanOrEqual, ContentView, NSLayoutAttribute.Bottom, 1.0f, 0f),
            });

            var pinsViewModel = viewModel.DigitalPinsViewModel;
            // The locator picks the view from the view model's runtime type, not from the declared
            // type of the property.
            var pinsView = viewLocator.CreateView(pinsViewModel.GetType(), pinsViewModel) as NSView;
            // Turning off autoresizing translation means only the constraints added below position
            // this view.
            pinsView.TranslatesAutoresizingMaskIntoConstraints = false;

            var thresholdViewModel = viewModel.ThresholdViewModel;
            thresholdView = viewLocator.CreateView(thresholdViewModel.GetType(), thresholdViewModel) as DigitalPortThresholdView;

            disposables.Add(pinsView);
            disposables.Add(thresholdView);

            portView.AddSubview(pinsView);
            portView.AddSubview(thresholdView);

            // The port section's height follows its children: LeadingInset, then the pins height,
            // then the threshold height, because the threshold view's bottom is pinned equal to
            // portView's bottom.
            portView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(pinsView, NSLayoutAttribute.Top,  NSLayoutRelation.Equal, portView, NSLayoutAttribute.Top, 1.0f, SpacingMetrics.LeadingInset),
                NSLayoutConstraint.Create(pinsView, NSLayoutAttribute.Left,  NSLayoutRelation.Equal, portView, NSLayoutAttribute.Left, 1.0f, 0f),
                NSLayoutConstraint.Create(pinsView, NSLayoutAttribute.Right,  NSLayoutRelation.Equal, portView, NSLayoutAttribute.Right, 1.0f, 0f),
                NSLayoutConstraint.Create(thresholdView, NSLayoutAttribute.Top,  NSLayoutRelation.Equal, pinsView, NSLayoutAttribute.Bottom, 1.0f, 0f),
                NSLayoutConstraint.Create(thresholdView, NSLayoutAttribute.Left,  NSLayoutRelation.Equal, portView, NSLayoutAttribute.Left, 1.0f, 0f),
                NSLayoutConstraint.Create(thresholdView, NSLayoutAttribute.Right,  NSLayoutRelation.Equal, portView, NSLayoutAttribute.Right, 1.0f, 0f),
                NSLayoutConstraint.Create(thresholdView, NSLayoutAttribute.Bottom,  NSLayoutRelation.Equal, portView, NSLayoutAttribute.Bottom, 1.0f, 0f),
            });

            // The separator is drawn as a bordered themed view and is later constrained to 1pt
            // tall, which makes it a thin line.
            var separatorView = new ThemedView
            {
                BorderWidth = 1,
                BorderTheme = ThemeArgs.Separator,
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            disposables.Add(separatorView);
            groupView.AddSubview(separatorView);

            var createViewModel = viewModel.CreateDigitalGroupViewModel;
            var createChannelView = viewLocator.CreateView(createViewModel.GetType(), createViewModel) as NSView;
            disposables.Add(createChannelView);
            groupView.AddSubview(createChannelView);

            // Vertical order is a 5pt gap, the 1pt separator, another 5pt gap, then the
            // create-group view at a fixed width of 32. Its bottom may sit above groupView's
            // bottom but not below it.
            groupView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(separatorView, NSLayoutAttribute.Top,  NSLayoutRelation.Equal, groupView, NSLayoutAttribute.Top, 1.0f, 5f),
                NSLayoutConstraint.Create(separatorView, NSLayoutAttribute.Left,  NSLayoutRelation.Equal, groupView, NSLayoutAttribute.Left, 1.0f, 0f),
                NSLayoutConstraint.Create(separatorView, NSLayoutAttribute.Right,  NSLayoutRelation.Equal, groupView, NSLayoutAttribute.Right, 1.0f, 0f),
                NSLayoutConstraint.Create(separatorView, NSLayoutAttribute.Bottom,  NSLayoutRelation.LessThanOrEqual, createChannelView, NSLayoutAttribute.Top, 1.0f, 0f),
                NSLayoutConstraint.Create(separatorView, NSLayoutAttribute.Height,  NSLayoutRelation.Equal, 1.0f, 1f),
                NSLayoutConstraint.Create(createChannelView, NSLayoutAttribute.Top,  NSLayoutRelation.Equal, separatorView, NSLayoutAttribute.Bottom, 1.0f, 5f),
                NSLayoutConstraint.Create(createChannelView, NSLayoutAttribute.Left,  NSLayoutRelation.Equal, groupView, NSLayoutAttribute.Left, 1.0f, 0f),
                NSLayoutConstraint.Create(createChannelView, NSLayoutAttribute.Right,  NSLayoutRelation.Equal, groupView, NSLayoutAttribute.Right, 1.0f, 0f),
                NSLayoutConstraint.Create(createChannelView, NSLayoutAttribute.Bottom,  NSLayoutRelation.LessThanOrEqual, groupView, NSLayoutAttribute.Bottom, 1.0f, 0f),
                NSLayoutConstraint.Create(createChannelView, NSLayoutAttribute.Width,  NSLayoutRelation.Equal, 1.0f, 32),
            });

        }

        private void SetupLabel()
        {
            // The title is read once at construction time.
            TitleText = viewModel.PortName;
        }

        protected override void Dispose(bool disposing)
        {
            // Child views are released only on the explicit dispose path. The base dispose runs
            // afterward in both cases.
            if (disposing)
            {
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
