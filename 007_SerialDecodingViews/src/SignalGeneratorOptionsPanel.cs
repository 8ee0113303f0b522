/*
 * Builds a titled panel with three tabs (basic, sweep and triggers). Each tab wraps a view that
 * the view locator creates from one of the panel view model's tab view models, and the tab
 * container is stretched to fill the content area. When a tab is activated, its heading key is
 * passed to the view model's TabSelected command. Every binding, view and event subscription goes
 * into one CompositeDisposable, which is released when the panel is disposed.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.OptionsPanel;
namespace SerialDecodingViews
{
	public class SignalGeneratorOptionsPanel : ThemedTextView
	{
		private const string SignalGeneratorBasicHeading = "Toolbars.SignalGenerator.Basic.Heading";
		private const string SignalGeneratorSweepHeading = "Toolbars.SignalGenerator.Sweep.Heading";
		private const string SignalGeneratorTriggersHeading = "Toolbars.SignalGenerator.Triggers.Heading";
		private const string SignalGeneratorBasicTabIcon = "IconsImages.TabIcons_SignalGeneratorBasic_alpha_152x72";
		private const string SignalGeneratorSweepTabIcon = "IconsImages.TabIcons_SignalGeneratorSweep_alpha_152x72";
		private const string SignalGeneratorTriggersTabIcon = "IconsImages.TabIcons_SignalGeneratorTriggers_alpha_152x72";
		private const string LabelId = "Toolbars.SignalGenerator.Label";

		private readonly CompositeDisposable _compositeDisposable = new CompositeDisposable();
		/// <summary>
		/// Resolved by a named instance during field initialization, so it is already available
		/// when the constructor calls SetupBindings and CreateTab.
		/// </summary>
		private readonly IViewLocator _viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>("VelbebexIoC.DefaultInstanceName");
		private readonly SignalGeneratorOptionsPanelViewModel _signalGeneratorOptionsPanelViewModel;

		public SignalGeneratorOptionsPanel(SignalGeneratorOptionsPanelViewModel signalGeneratorOptionsPanelViewModel)
		{
			_signalGeneratorOptionsPanelViewModel = signalGeneratorOptionsPanelViewModel;

			SetupBindings();
			// Runs only after the title binding, the tabs and the ItemActivated subscription all
			// exist.
			_signalGeneratorOptionsPanelViewModel.Invalidate();
		}

		private void SetupBindings()
		{
			// The returned disposable is kept so the localized title binding ends when the panel
			// is disposed.
			_compositeDisposable.Add(this.Localize(() => TitleText, LabelId));

			// Set up each tab
			var basicTab = CreateTab(SignalGeneratorBasicHeading, SignalGeneratorBasicTabIcon, _signalGeneratorOptionsPanelViewModel.SignalGeneratorBasicTabViewModel);
			_compositeDisposable.Add(basicTab);
			var sweepTab = CreateTab(SignalGeneratorSweepHeading, SignalGeneratorSweepTabIcon, _signalGeneratorOptionsPanelViewModel.SignalGeneratorSweepTabViewModel);
			_compositeDisposable.Add(sweepTab);
			var triggersTab = CreateTab(SignalGeneratorTriggersHeading, SignalGeneratorTriggersTabIcon, _signalGeneratorOptionsPanelViewModel.SignalGeneratorTriggersTabViewModel);
			_compositeDisposable.Add(triggersTab);

			// Autoresizing is turned off so that only the four constraints below position the
			// container.
			var tabContainer = new ThemedItemView(false, true) { TranslatesAutoresizingMaskIntoConstraints = false };
			_compositeDisposable.Add(tabContainer);

			tabContainer.AddItem(basicTab, ConstantTable.c(28));
			tabContainer.AddItem(sweepTab, ConstantTable.c(28));
			tabContainer.AddItem(triggersTab, ConstantTable.c(28));

			ContentView.AddSubview(tabContainer);

			// Multiplier 1 and constant 0 on all four edges make the container exactly fill
			// ContentView.
			ContentView.AddConstraints(new[] {
				NSLayoutConstraint.Create(tabContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(tabContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(tabContainer, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(tabContainer, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1, 0)
			});

			// Maps the activated tab back to its heading key by comparing it against the three
			// local tabs, and that key becomes the command argument. For any other tab, the
			// heading stays null and no command runs.
			Action<TabContainerView> activateTabHandler = tab =>
			{
				string tabHeading = null;
				if (Equals(tab, basicTab))
				{
					tabHeading = SignalGeneratorBasicHeading;
				}
				else if (Equals(tab, sweepTab))
				{
					tabHeading = SignalGeneratorSweepHeading;
				}
				else if (Equals(tab, triggersTab))
				{
					tabHeading = SignalGeneratorTriggersHeading;
				}

				if (tabHeading != null)
				{
					_signalGeneratorOptionsPanelViewModel.TabSelected.Execute(tabHeading);
				}
			};
			tabContainer.ItemActivated += activateTabHandler;
			// The lambda captures the same delegate instance, so the unsubscription removes
			// exactly the handler that was added.
			_compositeDisposable.Add(Disposable.Create(() =>
			{
				tabContainer.ItemActivated -= activateTabHandler;
			}));
		}

		/// <summary>
		/// Creates the view for the view model's runtime type. The locator must return an NSView,
		/// or the cast yields null and the next property access throws.
		/// </summary>
		private TabContainerView CreateTab(string heading, string icon, ViewModelBase viewModel)
		{
			var result = new TabContainerView(heading, icon, null, false);
			_compositeDisposable.Add(result);
			var tabView = _viewLocator.CreateView(viewModel.GetType(), viewModel) as NSView;
			_compositeDisposable.Add(tabView);
			tabView.TranslatesAutoresizingMaskIntoConstraints = false;
			result.View.AddSubview(tabView);

			// The top, left and bottom offsets come from ConstantTable.a, while the right edge
			// sits one point inside the tab's view.
			result.View.AddConstraints(new[] {
				NSLayoutConstraint.Create(tabView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, result.View, NSLayoutAttribute.Top, 1, ConstantTable.a(14)),
				NSLayoutConstraint.Create(tabView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, result.View, NSLayoutAttribute.Left, 1, ConstantTable.a(13)),
				NSLayoutConstraint.Create(tabView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, result.View, NSLayoutAttribute.Right, 1, -1),
				NSLayoutConstraint.Create(tabView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, result.View, NSLayoutAttribute.Bottom, 1, ConstantTable.a(75))
			});
			return result;
		}

		/// <summary>
		/// Disposes everything collected in the composite only when disposing is true, then lets
		/// the base class dispose.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_compositeDisposable.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
