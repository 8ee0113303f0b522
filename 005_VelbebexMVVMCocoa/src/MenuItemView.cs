/*
 * Builds a Cocoa menu item from a menu view model. Items with sub-items get a submenu whose
 * children are created by the lazily resolved view locator; other items get a localized title, a
 * key equivalent parsed from ShortcutKeys and re-parsed through AttachMethodUp, and, when an
 * action exists, a binding from the Activated event that also sets Enabled.
 */
using System;
using System.Reactive.Linq;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Menus;
using Velbebex.MVVM.ViewLocation;

namespace Velbebex.MVVM.Cocoa
{
	public class MenuItemView : NSMenuItem
	{
		readonly private MenuItemViewModel _menuItemViewModel;
		private IViewLocator viewLocator;
		private IViewLocator viewLocatorService {
			get {
				// Resolved from the IoC container on first use, then cached.
				return viewLocator ?? (viewLocator = VelbebexIoC.Default.Resolve<IViewLocator> ());
			}
		}

		public MenuItemView (ViewModelBase menuVM)
		{
			// A null view model or one of any other type ends up null here and is rejected.
			_menuItemViewModel = menuVM as MenuItemViewModel;

			if (_menuItemViewModel == null)
			{
				throw new Exception ("Invalid View Model");
			}

			if (_menuItemViewModel.HasSubItems)
			{
				Title = _menuItemViewModel.ID;

				var submenu = new NSMenu { AutoEnablesItems = false };

				submenu.Localize (_menuItemViewModel.TitleKey);

				var items = _menuItemViewModel.SubItems;
				for (var i = 0; i < items.Length; i++)
				{
					var vm = items [i];

					var v = viewLocatorService.CreateView (vm.GetType (), vm) as NSMenuItem;

					// Sub-item views that are not NSMenuItem instances are skipped.
					if (v != null)
						submenu.AddItem (v);
				}

				Submenu = submenu;
			}
			else
			{
				this.Localize (_menuItemViewModel.TitleKey);

				ParseShortcutKeys (_menuItemViewModel.ShortcutKeys);
				_menuItemViewModel.AttachMethodUp (() => _menuItemViewModel.ShortcutKeys, ParseShortcutKeys);

				if (_menuItemViewModel.Action != null)
				{
					var aObs = Observable.FromEventPattern<EventHandler, EventArgs> (h => Activated += h, h => Activated -= h);

					this.AttachObserver (_menuItemViewModel.Action, aObs, null, enabled => Enabled = enabled);
				}
			}
		}

		void ParseShortcutKeys (string shortcutKeys)
		{
			// For "AltS", this sets the Alternate modifier and the key equivalent becomes "S".
			if (shortcutKeys.StartsWith("Alt", StringComparison.Ordinal))
			{
				KeyEquivalentModifierMask = NSEventModifierMask.AlternateKeyMask;
				shortcutKeys = shortcutKeys.Substring(3);
			}
			KeyEquivalent = shortcutKeys;
		}
	}
}
