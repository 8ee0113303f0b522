/*
 * Builds the logged-in state of a waveform library panel: a heading, a "logged in as" message
 * followed by the username, and a logout button, stacked vertically inside a themed panel. The
 * constructor creates the controls and constraints, then binds the username text and logout
 * command to the view model, then calls Invalidate on the model. Controls, bindings and
 * localizations are registered in one CompositeDisposable that is released when the view is
 * disposed.
 */
using System.Reactive.Disposables;
using AppKit;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.WaveformLibrary;

namespace SerialDecodingViews
{
	public class LoggedInAuthView : NSView
	{
		private ThemedTextField2 _usernameLabel;
		private ThemedButton3 _logoutControl;
		private readonly AuthControlLoggedInViewModel _model;
		/// <summary>
		/// Owned by this view and passed to every factory call, so whatever those calls register is
		/// disposed together in Dispose.
		/// </summary>
		private readonly CompositeDisposable _disposable = new CompositeDisposable();

		public LoggedInAuthView(AuthControlLoggedInViewModel model)
		{
			_model = model;

			// CreateContent must run before BindUsername, because the bindings use _usernameLabel
			// and _logoutControl, which are null until CreateContent assigns them.
			CreateContent();
			BindUsername();
			_model.Invalidate();
		}

		private void BindUsername()
		{
			ControlFactory.BindTextBoxSimple(_model, _usernameLabel, () => _model.Username, _disposable);
			_disposable.Add(CommandBindingExtensions.BindCommand(_logoutControl, _model.LogoutCommand));
		}

		protected override void Dispose(bool disposing)
		{
			// The bag is released only on explicit disposal; on the finalizer path (disposing
			// false) it is left alone.
			if (disposing)
			{
				_disposable.Dispose();
			}

			base.Dispose(disposing);
		}

		private void CreateContent()
		{
			var container = new ThemedView
			{
				BackgroundTheme = ThemeArgs.Panel,
				BorderWidth = 0,
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			// Registered in the bag so the container is disposed along with the view.
			_disposable.Add(container);

			var headingLabel = ControlFactory.MakeLabel(_disposable, container, false);
			var loggedInAsLabel = ControlFactory.MakeLabel(_disposable, container, false);
			_usernameLabel = ControlFactory.MakeLabel(_disposable, container, false);
			_logoutControl = ControlFactory.MakeButton(_disposable, container, 16, false);

			// Lays the message label and the username side by side with no gap between them;
			// unlike the container, it is not added to the bag.
			var stackView = new NSStackView
			{
				Orientation = NSUserInterfaceLayoutOrientation.Horizontal,
				Alignment = NSLayoutAttribute.Left,
				Distribution = NSStackViewDistribution.Fill,
				TranslatesAutoresizingMaskIntoConstraints = false,
				Spacing = 0
			};
			stackView.AddArrangedSubview(loggedInAsLabel);
			stackView.AddArrangedSubview(_usernameLabel);

			// Localized text is applied through the factory, with its subscriptions registered in
			// the bag.
			ControlFactory.LocalizeTextField(headingLabel, "CommonTerms.WaveformLibraryHeading", _disposable);
			ControlFactory.LocalizeTextField(loggedInAsLabel, "CommonTerms.WaveformLibraryLoggedInAsMessage", _disposable);
			ControlFactory.LocalizeButton(_logoutControl, "CommonTerms.WaveformLibraryLogout", _disposable);

			AddSubview(container);
			container.AddSubview(stackView);

			// Both labels span the stack view's full height, and the username's left edge meets
			// the message's right edge, so the two read as one line.
			stackView.AddConstraints(new[]
			{
				NSLayoutConstraint.Create(loggedInAsLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, stackView, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(loggedInAsLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, stackView, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(_usernameLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, stackView, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(_usernameLabel, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, stackView, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(_usernameLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, loggedInAsLabel, NSLayoutAttribute.Right, 1, 0)
			});

			// The container fills this view on all four sides, so the container's content decides
			// this view's size.
			AddConstraints(new[]
			{
				NSLayoutConstraint.Create(container, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(container, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(container, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(container, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0)
			});

			// Vertical chain from the top: heading 16 high, 5 gap, stack view 16, 5 gap, button 16
			// pinned to the bottom, giving a content height of 16+5+16+5+16 = 58. The button width
			// is ControlSpacing minus 10, so a spacing of 100 would give 90.
			container.AddConstraints(new[]
			{
				NSLayoutConstraint.Create(headingLabel, NSLayoutAttribute.Top, NSLayoutRelation.Equal, container, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create(headingLabel, NSLayoutAttribute.Left, NSLayoutRelation.Equal, container, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(headingLabel, NSLayoutAttribute.Right, NSLayoutRelation.Equal, container, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(headingLabel, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 16),

				NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, headingLabel, NSLayoutAttribute.Bottom, 1, 5),
				NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, container, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, container, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create(stackView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 16),

				NSLayoutConstraint.Create(_logoutControl, NSLayoutAttribute.Top, NSLayoutRelation.Equal, stackView, NSLayoutAttribute.Bottom, 1, 5),
				NSLayoutConstraint.Create(_logoutControl, NSLayoutAttribute.Left, NSLayoutRelation.Equal, container, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create(_logoutControl, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, container, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create(_logoutControl, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 16),
				NSLayoutConstraint.Create(_logoutControl, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LayoutMetrics.ControlSpacing - 10)
			});
		}
	}
}
