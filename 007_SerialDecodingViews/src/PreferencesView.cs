/*
 * Lays out a preferences panel as one vertical stack that fills this view, with one child view per
 * settings section. Build creates the stack and pins all four of its edges to this view. It then
 * passes five section view models from the panel's view model to Bind. Bind asks the view locator
 * for a view that matches each view model's runtime type, appends it to the stack and stretches it
 * to the stack's width. The stack and every child that gets created are kept in one
 * CompositeDisposable, which Dispose releases together.
 */
using System.Reactive.Disposables;
using Foundation;
using AppKit;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.Settings;

namespace SerialDecodingViews
{
    public class PreferencesView : NSView
    {
        private SettingsPreferencesViewModel viewModel;
        /// <summary>
        /// Resolved once per instance, at construction, from the container's Default instance; Bind
        /// relies on it to turn each view model into a view.
        /// </summary>
        private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
        /// <summary>
        /// Holds the stack view and every child view that Bind creates, so all of them are disposed
        /// together when Dispose runs with disposing true.
        /// </summary>
        private readonly CompositeDisposable disposables = new CompositeDisposable();

        public PreferencesView(SettingsPreferencesViewModel viewModel)
        {
            this.viewModel = viewModel;
            Build();
        }

        private void Build()
        {
            NSStackView nSStackView = (new NSStackView() {
                TranslatesAutoresizingMaskIntoConstraints = false,
                Orientation = NSUserInterfaceLayoutOrientation.Vertical,
                Spacing = 18.0f,
                Distribution = NSStackViewDistribution.Fill
            });
            
            disposables.Add(nSStackView);
            AddSubview(nSStackView);
            // Sections appear top to bottom in this call order, 18 points apart; Bind skips a null
            // section, so the stack then simply holds fewer rows.
            Bind(nSStackView, viewModel.SettingsStartupSettingsViewModel);
            Bind(nSStackView, viewModel.SettingsUsageStatisticsViewModel);
            Bind(nSStackView, viewModel.SettingsThemeViewModel);
            Bind(nSStackView, viewModel.SettingsUpdateCheckViewModel);
            Bind(nSStackView, viewModel.SettingsMeasurementSystemViewModel);
            NSView nSView = this;
            NSLayoutConstraint[] nSLayoutConstraint = new NSLayoutConstraint[4];
            nSLayoutConstraint[0] = NSLayoutConstraint.Create(nSStackView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1f, 0f);
            nSLayoutConstraint[1] = NSLayoutConstraint.Create(nSStackView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1f, 0f);
            nSLayoutConstraint[2] = NSLayoutConstraint.Create(nSStackView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1f, 0f);
            nSLayoutConstraint[3] = NSLayoutConstraint.Create(nSStackView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1f, 0f);
            nSView.AddConstraints(nSLayoutConstraint);
        }

        private void Bind(NSStackView stackView, ViewModelBase viewmodel)
        {
            if (viewmodel == null)
            {
                return;
            }
            if (stackView == null)
            {
                return;
            }
            // The locator receives the view model's runtime type, and the view model itself is the
            // only argument passed to the created view.
            NSView nSView = viewLocator.CreateView(viewmodel.GetType(), new object[] { viewmodel }) as NSView;
            disposables.Add(nSView);
            nSView.TranslatesAutoresizingMaskIntoConstraints = false;
            stackView.AddArrangedSubview(nSView);
            NSLayoutConstraint[] nSLayoutConstraint = new NSLayoutConstraint[2];
            // Pinning both sides to the stack makes every section as wide as the panel, rather
            // than its own natural width.
            nSLayoutConstraint[0] = NSLayoutConstraint.Create(nSView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, stackView, NSLayoutAttribute.Left, 1f, 0f);
            nSLayoutConstraint[1] = NSLayoutConstraint.Create(nSView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, stackView, NSLayoutAttribute.Right, 1f, 0f);
            stackView.AddConstraints(nSLayoutConstraint);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                disposables.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
