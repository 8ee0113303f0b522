/*
 * A Cocoa filter control that offers two ways to set a query: a single-line text field, or a pair
 * of state buttons bound to view model commands. Text the user types goes into the view model's
 * Query, and changes to Query come back into the field. Releasing Return raises QueryChanged. The
 * button container and the bordered text background are pinned to the same edges, so the view
 * model's visibility flags decide which one shows. Every subview, binding and subscription is
 * collected into one CompositeDisposable, which Dispose releases.
 */
using System;
using System.Reactive.Disposables;
using AppKit;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter;

namespace SerialDecodingViews
{
	/// <inheritdoc />
	/// <summary>Query setup control</summary>
	internal sealed class QuerySetupView : NSView
	{
		public QuerySetupView(SerialDecodingTableFilterQuerySetupViewModel vm)
		{
			// The collection must exist before DoAddSubviews runs, because that method adds each
			// subview to it.
			this.disposables = new CompositeDisposable();
			this.viewModel = vm;

			// Subviews are built before subscribing because SubscribeIsMultiStateVisible calls
			// Bind on stateButtons. If the order were swapped, stateButtons would still be null.
			this.DoAddSubviews();

			this.SubscribeIsMultiStateVisible(
				this.viewModel);
		}

		/// <summary>
		/// Raised only when Return is released, not on each edit. Per-keystroke changes reach the
		/// view model through Query instead.
		/// </summary>
		public event EventHandler QueryChanged;

		private void DoAddSubviews()
		{
			this.WantsLayer = true;
			this.Layer.BackgroundColor =
				ThemeColorExtensions.ToNSColor(ThemeArgs.NsView_TableViewControl_Background).
					CGColor;

			// Only the initial Hidden state is read here. Later changes arrive through
			// OnMultiStateVisibleChanged.
			this.stateButtons = new BoundView<
				SerialDecodingTableFilterQuerySetupViewModel>(
				this.viewModel,
				default(BindingMode),
				2)
			{
				// Styles only
				WantsLayer = true,
				Hidden = !this.viewModel.IsMultiStateVisible
			};

			this.disposables.Add(this.stateButtons);

			this.AddSubview(this.stateButtons);

			// Text box
			this.queryTextField = new ThemedTextField2
			{
				// MVVM bindings
				StringValue = this.viewModel.Query,

				Enabled = this.viewModel.IsQueryTextBoxEnabled,

				// Styles
				TranslatesAutoresizingMaskIntoConstraints
					= false,

				// User interaction
				Editable = true,
				Selectable = true,

				// Colours
				TextTheme = ThemeArgs.NSTextField_SerialDecoding_Query,

				// Text box option
				DrawsBackground = false,

				Alignment = NSTextAlignment.Left,

				// Font
				Font = AppFonts.SystemFont

			};
			// Together these settings keep the field to one plain-text line with no focus ring.
			this.queryTextField.FocusRingType =
				NSFocusRingType.None;
			this.queryTextField.AllowsEditingTextAttributes
				= false;
			this.queryTextField.MaximumNumberOfLines =
				1;
			this.queryTextField.UsesSingleLineMode = true;
			this.queryTextField.WantsLayer =
				true;
			// Stops overlap with radio buttons
			// when text value long
			this.queryTextField.Cell.Scrollable = true;
			// Update the view model whenever the
			// user updates this control
			this.queryTextField.Changed +=
				this.OnQueryTextChanged;
			// Enter key pressed
			this.queryTextField.KeyReleased +=
				this.OnKeyReleased;

			// The placeholder text comes from a localization key. The returned handle is kept so
			// it is released with the view.
			this.disposables.Add(
				this.queryTextField.Localize(
					() => this.queryTextField.PlaceholderString,
					"SerialDecoding.EnterValue"));

			this.disposables.Add(this.queryTextField);

			// The text field lives inside this bordered view, so hiding this view hides the text
			// field as well.
			this.queryBackground = new ThemedView
			{
				Hidden = !this.viewModel.IsQueryTextBoxVisible,

				// Styles
				TranslatesAutoresizingMaskIntoConstraints
					= false,

				BorderTheme = ThemeArgs.
					NsView_SerialDecoding_BackgroundField,

				BorderWidth = 1
			};

			this.queryBackground.AddSubview(this.queryTextField);

			this.AddSubview(this.queryBackground);

			this.disposables.Add(this.queryBackground);

			// Both children are pinned to all four edges of this view with zero offsets, so they
			// fill the same area and overlap.
			this.AddConstraints(new[]
			{
				NSLayoutConstraint.Create(
					this.queryBackground,
					NSLayoutAttribute.Left,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Left,
					1,
					0),
				NSLayoutConstraint.Create(
					this.queryBackground,
					NSLayoutAttribute.Bottom,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Bottom,
					1,
					0),
				NSLayoutConstraint.Create(
					this.queryBackground,
					NSLayoutAttribute.Right,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Right,
					1,
					0),
				NSLayoutConstraint.Create(
					this.queryBackground,
					NSLayoutAttribute.Top,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Top,
					1,
					0),

				NSLayoutConstraint.Create(
					this.stateButtons,
					NSLayoutAttribute.Left,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Left,
					1,
					0),
				NSLayoutConstraint.Create(
					this.stateButtons,
					NSLayoutAttribute.Bottom,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Bottom,
					1,
					0),
				NSLayoutConstraint.Create(
					this.stateButtons,
					NSLayoutAttribute.Right,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Right,
					1,
					0),
				NSLayoutConstraint.Create(
					this.stateButtons,
					NSLayoutAttribute.Top,
					NSLayoutRelation.Equal,
					this,
					NSLayoutAttribute.Top,
					1,
					0)
			});

			// Fills most of view width....
			this.queryBackground.AddConstraints(new[]
			{
				NSLayoutConstraint.Create(
					this.queryTextField,
					NSLayoutAttribute.Left,
					NSLayoutRelation.Equal,
					this.queryBackground,
					NSLayoutAttribute.Left,
					1,
					3),
				NSLayoutConstraint.Create(
					this.queryTextField,
					NSLayoutAttribute.Right,
					NSLayoutRelation.Equal,
					this.queryBackground,
					NSLayoutAttribute.Right,
					1,
					0),
				NSLayoutConstraint.Create(
					this.queryTextField,
					NSLayoutAttribute.CenterY,
					NSLayoutRelation.Equal,
					this.queryBackground,
					NSLayoutAttribute.CenterY,
					1,
					0),
				NSLayoutConstraint.Create(
					this.queryTextField,
					NSLayoutAttribute.Height,
					NSLayoutRelation.Equal,
					1,
					25)
			});
		}
		/// <summary>
		/// The subscriptions are registered before the buttons are bound. Each returned handle goes
		/// into disposables so that Dispose stops the callbacks.
		/// </summary>
		private void SubscribeIsMultiStateVisible(
			SerialDecodingTableFilterQuerySetupViewModel vm)
		{
			this.disposables.Add(
				ViewModelBaseExtensions.AttachMethodUp(
					vm,
					() => vm.Query,
					this.OnQueryChanged));

			this.disposables.Add(
				ViewModelBaseExtensions.AttachMethodUp(
					vm,
					() => vm.IsMultiStateVisible,
					this.OnMultiStateVisibleChanged));

			this.disposables.Add(
				ViewModelBaseExtensions.AttachMethodUp(
					vm,
					() => vm.IsQueryTextBoxVisible,
					this.OnQueryTextBoxVisibleChanged));

			this.disposables.Add(
				ViewModelBaseExtensions.AttachMethodUp(
					vm,
					() => vm.IsQueryTextBoxEnabled,
					this.OnQueryTextBoxEnabledChanged));

			// The True button runs SetQueryToTrue, and its selected state follows QueryIsTick.
			var trueButton = this.stateButtons.Bind(
				vm.SetQueryToTrue,
				(model) => model.QueryIsTick,
				"CommonTerms.True",
				null,
				null,
				null,
				true,
				true,
				false,
				-1,
				-1);

			this.disposables.Add(trueButton);

			trueButton.TextAlignment =
				NSTextAlignment.Center;

			// The False button mirrors the True button: it runs SetQueryToFalse and follows
			// QueryIsCross.
			var falseButton = this.stateButtons.Bind(
				vm.SetQueryToFalse,
				(model) => model.QueryIsCross,
				"CommonTerms.False",
				null,
				null,
				null,
				true,
				false,
				true,
				-1,
				-1);

			this.disposables.Add(falseButton);

			falseButton.TextAlignment =
				NSTextAlignment.Center;
		}

		/// <inheritdoc />
		protected override void Dispose(
			bool disposing)
		{
			// The handlers are detached before the shared disposables are released, so no key or
			// text event can reach a disposed field.
			if (disposing)
			{
				this.queryTextField.Changed -=
					this.OnQueryTextChanged;

				this.queryTextField.KeyReleased -=
					this.OnKeyReleased;

				this.disposables.Dispose();
			}

			base.Dispose(disposing);
		}
		private void
			OnKeyReleased(
				object sender,
				NSKey key)
		{
			// Any key other than Return is ignored.
			if (key == NSKey.Return)
			{
				// The delegate is copied to a local so the null check and the call use the same
				// value.
				var handler =
					this.QueryChanged;
				if (handler == null)
				{
					return;
				}
				handler.Invoke(
					this,
					EventArgs.Empty);
			}
		}

		/// <summary>
		/// Each edit writes Query, and the Query subscription then calls OnQueryChanged. The
		/// equality check there stops the value from being written back.
		/// </summary>
		private void
			OnQueryTextChanged(
				object sender,
				EventArgs e)
		{
			// Update MVVM
			this.viewModel.Query =
				this.queryTextField.StringValue;
		}

		private void OnMultiStateVisibleChanged(
			bool isMultiStateVisible)
		{
			this.stateButtons.Hidden =
				!isMultiStateVisible;
		}

		/// <summary>Enabled or disabled query
		/// text box</summary>
		private void
			OnQueryTextBoxEnabledChanged(bool isQueryTextBoxEnabled)
		{
			// Enable or disable text box
			this.queryTextField.Enabled =
				isQueryTextBoxEnabled;

			// The border switches to its disabled theme variant, so the field looks inactive as
			// well as being disabled.
			this.queryBackground.BorderTheme = isQueryTextBoxEnabled ?
				ThemeArgs.NsView_SerialDecoding_BackgroundField :
				ThemeArgs.NsView_SerialDecoding_BackgroundField_Disabled;
		}

		/// <summary>Shown or hidden query text
		/// box</summary>
		private void
			OnQueryTextBoxVisibleChanged(bool isQueryTextBoxVisible)
		{
			// Show or hide text box
			this.queryBackground.Hidden =
				!isQueryTextBoxVisible;
		}

		/// <summary>
		/// For example, when the user types "ab", Query becomes "ab" and arrives here already equal
		/// to the field, so nothing is written. When the view model sets Query to a different
		/// value, the field is updated to match.
		/// </summary>
		private void
			OnQueryChanged(string query)
		{
			// Query change in MVVM
			// resets UI from view
			// model. Must guard
			// against infinite loop.
			if (query !=
				this.queryTextField.StringValue)
			{
				this.queryTextField.StringValue =
					query;
			}
		}

		private readonly SerialDecodingTableFilterQuerySetupViewModel viewModel;

		private readonly CompositeDisposable disposables;

		/// <summary>
		/// Assigned once in DoAddSubviews rather than in the constructor, so it cannot be readonly.
		/// </summary>
		private ThemedTextField2 queryTextField;

		/// <summary>
		/// Holds the two state buttons that SubscribeIsMultiStateVisible binds.
		/// </summary>
		private BoundView<
			SerialDecodingTableFilterQuerySetupViewModel> stateButtons;

		private ThemedView queryBackground;
	}
}
