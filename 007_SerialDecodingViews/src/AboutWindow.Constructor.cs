/*
 * Builds the About window's controls in code and stacks them in one centred column. Each
 * localization and the removal of the click handlers go into one CompositeDisposable, so disposing
 * that set detaches them together.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels.Dialogs;

namespace SerialDecodingViews
{
	public partial class AboutWindow
	{
		/// <summary>
		/// The program's icon and name above the device details, then the link, the update check
		/// and OK, one under another; OK closes the window.
		/// </summary>
		public AboutWindow(AboutBoxViewModel aboutBoxViewModel)
			: base(new CGRect(0, 0, 400, 320), DefaultWindowStyle, NSBackingStore.Buffered, false)
		{
			this.aboutBoxViewModel = aboutBoxViewModel;
			// The set is made before the first Localize call, because each call below adds its
			// token to it.
			disposables = new CompositeDisposable();
			disposables.Add(this.Localize(() => Title, "Toolbars.About.Label"));
			ContentView = new NSView { TranslatesAutoresizingMaskIntoConstraints = false };

			iconImageView = new NSImageView { Image = new NSImage(new CGSize(64, 64)) };
			nameField = new ThemedTextField2 { Editable = false, Bezeled = false, Bordered = false, DrawsBackground = false, Alignment = NSTextAlignment.Center };
			disposables.Add(nameField.Localize("CommonTerms.ApplicationName"));
			// The device details are formatted once here, and nothing in this constructor
			// refreshes them.
			devicePropertiesField = new ThemedTextView2 { Editable = false, Value = FormatDeviceProperties() };
			hyperlinkButton = new ThemedButton3();
			disposables.Add(hyperlinkButton.Localize("CommonTerms.VelbebexHyperlink"));
			// Enabled is read once from the view model, and no later change is bound here.
			checkForUpdatesButton = new ThemedButton3 { Enabled = aboutBoxViewModel.CheckForUpdatesButtonEnabled };
			disposables.Add(checkForUpdatesButton.Localize("CommonTerms.CheckForUpdates"));
			okButton = new ThemedButton3();
			disposables.Add(okButton.Localize("CommonTerms.OK"));

			// Holds the previous view in the column. While it is null, the next view is pinned 10
			// points under the content view's top instead of under a sibling.
			NSView above = null;
			// The array order is the top-to-bottom order on screen.
			foreach (NSView view in new NSView[] { iconImageView, nameField, devicePropertiesField, hyperlinkButton, checkForUpdatesButton, okButton })
			{
				view.TranslatesAutoresizingMaskIntoConstraints = false;
				ContentView.AddSubview(view);
				ContentView.AddConstraints(new[]
				{
					NSLayoutConstraint.Create(view, NSLayoutAttribute.Top, NSLayoutRelation.Equal, above ?? ContentView, above == null ? NSLayoutAttribute.Top : NSLayoutAttribute.Bottom, 1, 10),
					NSLayoutConstraint.Create(view, NSLayoutAttribute.CenterX, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.CenterX, 1, 0)
				});
				above = view;
			}
			// Pinning OK 10 points above the bottom closes the vertical chain, so the content
			// height follows from the stacked views.
			ContentView.AddConstraint(NSLayoutConstraint.Create(okButton, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1, -10));

			// Kept in a local so that the same delegate instance can be removed later. A second
			// lambda written the same way would not match it.
			EventHandler close = (sender, e) => Close();
			hyperlinkButton.Clicked += HyperlinkButtonClicked;
			checkForUpdatesButton.Clicked += UpdateCheckButtonClicked;
			okButton.Clicked += close;
			// Runs when the set is disposed. The hyperlink handler is removed through
			// UnsubscribeHyperlinkButton rather than directly.
			disposables.Add(Disposable.Create(() =>
			{
				UnsubscribeHyperlinkButton();
				checkForUpdatesButton.Clicked -= UpdateCheckButtonClicked;
				okButton.Clicked -= close;
			}));
		}
	}
}
