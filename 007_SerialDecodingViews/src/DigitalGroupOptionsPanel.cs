/*
 * Builds an options panel for a digital channel group with two tabs, Channels and Display, each
 * wrapping a view that the view locator creates from a child view model. The constructor builds
 * the tabs, sets the localized title and then calls the view model's Invalidate. When the user
 * activates a tab, the activated button is matched to a tab key, which is sent to the view model's
 * TabSelected command. Every created view and event subscription is collected in one
 * CompositeDisposable and released when the panel is disposed.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using Foundation;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.MVVM.ViewLocation;
using Velbebex.ViewModels.OptionsPanel;

namespace SerialDecodingViews
{
	public class DigitalGroupOptionsPanel : ThemedTextView
	{
		private readonly Velbebex.ViewModels.OptionsPanel.DigitalGroupOptionsPanelViewModel DGOPViewModel;
		/// <summary>
		/// Owns the tab views, the buttons, tabsView and the ItemActivated unsubscription, so
		/// disposing it tears down everything this panel created.
		/// </summary>
		private readonly CompositeDisposable Disposables = new CompositeDisposable ();
		private readonly IViewLocator viewLocator = VelbebexIoC.Default.Resolve<IViewLocator>();
		private readonly Localizer localizer = VelbebexIoC.Default.Resolve<Localizer>();
		
		TabContainerView ChannelTabButton;
		TabContainerView DisplayTabButton;

		/// <summary>
		/// Subviews must exist before Invalidate runs, because OnItemActivated compares against the
		/// tab button fields.
		/// </summary>
		public DigitalGroupOptionsPanel (DigitalGroupOptionsPanelViewModel digitalGroupOptionsPanelViewModel)
		{
			DGOPViewModel = digitalGroupOptionsPanelViewModel;

			InitializeSubViews ();
			UpdateTableTitle ();
			DGOPViewModel.Invalidate ();
		}

		/// <summary>
		/// Owned resources are released only on explicit disposal, while the base class is always
		/// disposed.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing)
				Disposables.Dispose ();
			base.Dispose (disposing);
		}

		private void InitializeSubViews()
		{
			ChannelTabButton = CreateChangeTabButton (DGOPViewModel.ChannelTabViewModel, "SerialDecoding.Channels", "IconsImages.MSOGroup_Channels_152x72");
			DisplayTabButton = CreateChangeTabButton (DGOPViewModel.DisplayTabViewModel, "Toolbars.ChannelDisplayTabOptionLabel", "IconsImages.MSOGroup_Display_152x72");

			var tabsView = new ThemedItemView(false, true){TranslatesAutoresizingMaskIntoConstraints = false};

			tabsView.ItemActivated += OnItemActivated;
			// Registers the unsubscription so that disposing the panel detaches the handler before
			// tabsView itself is disposed.
			Disposables.Add (Disposable.Create(() => tabsView.ItemActivated -= OnItemActivated));
			Disposables.Add (tabsView);

			tabsView.AddItem (ChannelTabButton, ConstantTable.c (28));
			tabsView.AddItem (DisplayTabButton, ConstantTable.c (28));

			ContentView.AddSubview(tabsView);

			// Pins tabsView to all four edges of ContentView with multiplier 1 and offset 0, so it
			// fills the panel.
			ContentView.AddConstraints (
					NSLayoutConstraint.Create (tabsView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1, 0),
					NSLayoutConstraint.Create (tabsView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, 0),
					NSLayoutConstraint.Create (tabsView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1, 0),
					NSLayoutConstraint.Create (tabsView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1, 0)
			);
		}

		/// <summary>
		/// Buttons are matched by reference, so any other button leaves TabSelected unexecuted.
		/// </summary>
		private void OnItemActivated (TabContainerView button)
		{
			if (button == ChannelTabButton)
				DGOPViewModel.TabSelected.Execute ("DigitalGroupOptionsPanelChannelTab");
			else if (button == DisplayTabButton)
				DGOPViewModel.TabSelected.Execute ("DigitalGroupOptionsPanelDisplayTab");
		}

		/// <summary>
		/// The view model's runtime type selects the view, which is stretched to fill the button's
		/// inner view.
		/// </summary>
		private TabContainerView CreateChangeTabButton (ViewModelBase viewModel, string titleKey, string iconKey)
		{
			var tabView = viewLocator.CreateView(viewModel.GetType(), viewModel) as NSView;
			Disposables.Add (tabView);

			var button = new TabContainerView (titleKey, iconKey, null, false);
			Disposables.Add (button);

			button.View.AddSubview (tabView);

			button.View.AddConstraints (
					NSLayoutConstraint.Create (tabView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, button.View, NSLayoutAttribute.Top, 1, 0),
					NSLayoutConstraint.Create (tabView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, button.View, NSLayoutAttribute.Left, 1, 0),
					NSLayoutConstraint.Create (tabView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, button.View, NSLayoutAttribute.Right, 1, 0),
					NSLayoutConstraint.Create (tabView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, button.View, NSLayoutAttribute.Bottom, 1, 0)
			);

			return button;
		}

		private void UpdateTableTitle ()
		{
			// The localized format takes GroupName as its argument, so a format "Group {0}" with
			// the name "D0" gives "Group D0".
			TitleText = String.Format (localizer.GetString ("DigitalPorts.DigitalGroupTitle"), DGOPViewModel.GroupName);
		}
	}
}
