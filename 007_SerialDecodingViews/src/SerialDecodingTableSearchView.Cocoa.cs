/*
 * Builds a one-row search bar for a serial decoding table. It holds a read-only label, a column
 * drop-down, a shared slot and up/down search buttons. The slot shows either a free-text box or a
 * True/False selector, depending on the view model's IsBoolColumn. The constructor runs Setup and
 * then Bind. Setup creates the controls, adds them as subviews and lays them out with Auto Layout.
 * Bind keeps the text box and the view model's SearchString in step in both directions, and wires
 * the buttons and the Return key to the view model's search commands. Every control and
 * subscription is collected in one CompositeDisposable, and Dispose releases it.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using Velbebex.MVVM;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Cocoa;
using Velbebex.ViewModels;
using Velbebex.ViewModels.Controls;
using Velbebex.ViewModels.SerialDecoding.Table.Controls;

namespace SerialDecodingViews
{
	/// <summary>
	/// Hosts the table search controls and forwards user input to a
	/// SerialDecodingTableSearchViewModel; it keeps no search state of its own beyond the controls'
	/// current values.
	/// </summary>
	public class SerialDecodingSearchView : NSView
	{
		/// <summary>
		/// Owns both the Rx subscriptions and the child controls created here, so disposing it
		/// tears down bindings and controls together.
		/// </summary>
		readonly CompositeDisposable allSubscriptions = new CompositeDisposable();
		private readonly SerialDecodingTableSearchViewModel viewmodel;
		private ThemedTextField2 txtBlank;
		private AutoCompleteButton txtAutoComplete;
		private ThemedTextField2 txtEntry;
		private ThemedView boxSearch;
		private ThemedButton3 btnSearchUp;
		private ThemedButton3 btnSearchDown;
		/// <summary>
		/// Hosts the True/False buttons that replace the text box when the searched column holds
		/// boolean values.
		/// </summary>
		private BoundView<SerialDecodingTableSearchViewModel> boolSelector;

		public SerialDecodingSearchView (SerialDecodingTableSearchViewModel viewmodel)
		{
			this.viewmodel = viewmodel;

			this.Setup ();
			this.Bind ();
		}

		void Setup ()
		{
			this.TranslatesAutoresizingMaskIntoConstraints = false;

			// CreateTextBox must run before the AddSubview calls and Layout, because it is the
			// step that assigns boxSearch, and both of those read that field.
			this.txtBlank = this.CreateTextField ();
			this.txtAutoComplete = this.CreateAutoCompleteDropDown ();
			this.txtEntry = this.CreateTextBox ();
			this.boolSelector = this.CreateBoolSelector ();
			this.btnSearchUp = this.CreateButton ("SerialDecoding.SearchUp");
			this.btnSearchDown = this.CreateButton ("SerialDecoding.SearchDown");

			this.AddSubview (this.txtBlank);
			this.AddSubview (this.txtAutoComplete);
			// The text box is not added here; it is created inside boxSearch by the factory, so it
			// appears and hides together with that container.
			this.AddSubview (this.boxSearch);
			this.AddSubview (this.boolSelector);
			this.AddSubview (this.btnSearchUp);
			this.AddSubview (this.btnSearchDown);

			// Constraints are added only after every view is in the hierarchy, since they relate
			// siblings to each other and to this view.
			this.Layout ();
		}

		/// <summary>
		/// Makes a borderless, non-editable, right-aligned label; its text is supplied later in
		/// Bind through localization.
		/// </summary>
		ThemedTextField2 CreateTextField ()
		{
			var textField = new ThemedTextField2 ();
			textField.TranslatesAutoresizingMaskIntoConstraints = false;
			textField.Enabled = true;
			textField.Editable = false;
			textField.Bezeled = false;
			textField.Bordered = false;
			textField.DrawsBackground = false;
			textField.Alignment = NSTextAlignment.Right;
			textField.Font = AppFonts.SystemFontMedium;

			this.allSubscriptions.Add (textField);
			return textField;
		}

		AutoCompleteButton CreateAutoCompleteDropDown ()
		{
			var dropDown = new AutoCompleteButton (this.viewmodel.TableSearchColumnVm, false, false, false, 96);
			dropDown.TranslatesAutoresizingMaskIntoConstraints = false;

			this.allSubscriptions.Add (dropDown);
			return dropDown;
		}

		ThemedTextField2 CreateTextBox ()
		{
			// Assigns the container field as a side effect, and the returned text box becomes
			// txtEntry, constrained inside this container.
			this.boxSearch = ControlFactory.MakeContainer (this.allSubscriptions, this);
			var textBox = ControlFactory.MakeDefaultTextBox (this.allSubscriptions, this.boxSearch);

			// Pre-fills the box only when the view model already has a non-empty search string, so
			// a null value never reaches StringValue.
			if (!string.IsNullOrEmpty (this.viewmodel.SearchString))
				textBox.StringValue = this.viewmodel.SearchString;

			return textBox;
		}

		BoundView<SerialDecodingTableSearchViewModel> CreateBoolSelector ()
		{
			var selector = new BoundView<SerialDecodingTableSearchViewModel> (this.viewmodel, BindingMode.Default, 2);
			this.allSubscriptions.Add (selector);
			return selector;
		}

		/// <summary>
		/// The caption argument is used as the icon name rather than as button text, so these
		/// buttons show only a 16x16 image.
		/// </summary>
		ThemedButton3 CreateButton (string caption)
		{
			var button = new ThemedButton3 ();
			button.TranslatesAutoresizingMaskIntoConstraints = false;
			button.ImagePosition = NSCellImagePosition.ImageAbove;
			button.BorderWidth = 1;
			button.RoundedCornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge;
			button.IconName = caption;
			button.ImageSize = new CGSize (16, 16);

			this.allSubscriptions.Add (button);
			return button;
		}

		void Layout ()
		{
			// Insets the text box inside its container by 2 points from the top and by
			// LeadingInset from the left, while its right and bottom edges stay flush with the
			// container.
			this.boxSearch.AddConstraints (new[] {
				NSLayoutConstraint.Create (this.txtEntry, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this.boxSearch, NSLayoutAttribute.Top, 1, 2),
				NSLayoutConstraint.Create (this.txtEntry, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.boxSearch, NSLayoutAttribute.Left, 1, SpacingMetrics.LeadingInset),
				NSLayoutConstraint.Create (this.txtEntry, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this.boxSearch, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create (this.txtEntry, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this.boxSearch, NSLayoutAttribute.Bottom, 1, 0)
			});

			// Lays the row out left to right: label, 96-point drop-down, the 96-point search slot,
			// then two 43-point buttons. The down button is pinned to the right edge with a
			// 1-point gap before it, so 87 points on the right always go to the buttons. boxSearch
			// and boolSelector get identical constraints and overlap; SetIsBoolColumn keeps
			// exactly one of them visible.
			this.AddConstraints (new[] {
				NSLayoutConstraint.Create (this.txtBlank, NSLayoutAttribute.CenterY, NSLayoutRelation.Equal, this, NSLayoutAttribute.CenterY, 1, 0),
				NSLayoutConstraint.Create (this.txtBlank, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create (this.txtBlank, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this.txtAutoComplete, NSLayoutAttribute.Left, 1, 0),

				NSLayoutConstraint.Create (this.txtAutoComplete, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create (this.txtAutoComplete, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.txtBlank, NSLayoutAttribute.Right, 1, SpacingMetrics.LeadingInset),
				NSLayoutConstraint.Create (this.txtAutoComplete, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this.btnSearchUp, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create (this.txtAutoComplete, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create (this.txtAutoComplete, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 96),

				NSLayoutConstraint.Create (this.boxSearch, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create (this.boxSearch, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.txtAutoComplete, NSLayoutAttribute.Right, 1, SpacingMetrics.LeadingInset),
				NSLayoutConstraint.Create (this.boxSearch, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this.btnSearchUp, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create (this.boxSearch, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create (this.boxSearch, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 96),

				NSLayoutConstraint.Create (this.boolSelector, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create (this.boolSelector, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.txtAutoComplete, NSLayoutAttribute.Right, 1, SpacingMetrics.LeadingInset),
				NSLayoutConstraint.Create (this.boolSelector, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this.btnSearchUp, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create (this.boolSelector, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create (this.boolSelector, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 96),

				NSLayoutConstraint.Create (this.btnSearchUp, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create (this.btnSearchUp, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.boxSearch, NSLayoutAttribute.Right, 1, SpacingMetrics.LeadingInset),
				NSLayoutConstraint.Create (this.btnSearchUp, NSLayoutAttribute.Right, NSLayoutRelation.LessThanOrEqual, this.btnSearchDown, NSLayoutAttribute.Left, 1, 0),
				NSLayoutConstraint.Create (this.btnSearchUp, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create (this.btnSearchUp, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 43),

				NSLayoutConstraint.Create (this.btnSearchDown, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this, NSLayoutAttribute.Top, 1, 0),
				NSLayoutConstraint.Create (this.btnSearchDown, NSLayoutAttribute.Left, NSLayoutRelation.Equal, this.btnSearchUp, NSLayoutAttribute.Right, 1, 1),
				NSLayoutConstraint.Create (this.btnSearchDown, NSLayoutAttribute.Right, NSLayoutRelation.Equal, this, NSLayoutAttribute.Right, 1, 0),
				NSLayoutConstraint.Create (this.btnSearchDown, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this, NSLayoutAttribute.Bottom, 1, 0),
				NSLayoutConstraint.Create (this.btnSearchDown, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 43)
			});

		}

		void Bind ()
		{
			this.allSubscriptions.Add (this.txtBlank.Localize("SerialDecoding.SearchTextBox.PromptText"));

			// Pushes view model changes into the text box; the equality check in
			// SetSearchStringIfDifferent keeps an unchanged value from being written back.
			this.allSubscriptions.Add (this.viewmodel.AttachMethodUp (() => this.viewmodel.SearchString, this.SetSearchStringIfDifferent));
			// Pushes user edits back to the view model. Together with the call above, this forms a
			// two-way binding whose loop is broken by the equality tests on both sides.
			this.allSubscriptions.Add (Observable.FromEventPattern<EventHandler, EventArgs> (h => this.txtEntry.Changed += h, h => this.txtEntry.Changed -= h).Subscribe (p => this.HandleSearchStringChanged (p.Sender, p.EventArgs)));
			this.allSubscriptions.Add (CommandBindingExtensions.BindCommand (this.btnSearchUp, this.viewmodel.SearchUp));
			this.allSubscriptions.Add (CommandBindingExtensions.BindCommand (this.btnSearchDown, this.viewmodel.SearchDown));
			this.allSubscriptions.Add (this.txtEntry.Localize (() => this.txtEntry.PlaceholderString, "SerialDecoding.EnterValue"));
			this.allSubscriptions.Add (this.viewmodel.AttachMethodUp (() => this.viewmodel.IsBoolColumn, this.SetIsBoolColumn));
			// Applies the current IsBoolColumn value right away instead of waiting for it to
			// change, so the correct control is visible from the start.
			this.SetIsBoolColumn (this.viewmodel.IsBoolColumn);
			// This handler is attached directly rather than through allSubscriptions, which is why
			// Dispose detaches it by hand.
			this.txtEntry.KeyReleased += this.HandleKeyUp;

			// The True button runs SetQueryToTrue and takes its state from QueryIsTick; the False
			// button below mirrors this with SetQueryToFalse and QueryIsCross.
			var btnTrue = this.boolSelector.Bind (this.viewmodel.SetQueryToTrue, vm => vm.QueryIsTick, "CommonTerms.True", null, null, null, true, true, false, -1, -1);
			this.allSubscriptions.Add (btnTrue);
			btnTrue.TextAlignment = NSTextAlignment.Center;

			var btnFalse = this.boolSelector.Bind (this.viewmodel.SetQueryToFalse, vm => vm.QueryIsCross, "CommonTerms.False", null, null, null, true, false, true, -1, -1);
			this.allSubscriptions.Add (btnFalse);
			btnFalse.TextAlignment = NSTextAlignment.Center;
		}

		/// <summary>
		/// Only the Return key does anything: it runs the same downward search as btnSearchDown,
		/// and only when that command reports it can execute.
		/// </summary>
		void HandleKeyUp (object sender, NSKey args)
		{
			var key = args;
			if (key != NSKey.Return)
				return;

			if (!this.viewmodel.SearchDown.CanExecute (true))
				return;

			viewmodel.SearchDown.Execute (null);
		}

		/// <summary>
		/// Shows the selector and hides the text container for boolean columns, and the reverse
		/// otherwise, because both occupy the same laid-out slot.
		/// </summary>
		void SetIsBoolColumn (bool isBool)
		{
			this.boolSelector.Hidden = isBool == false;
			this.boxSearch.Hidden = isBool;
		}

		void SetSearchStringIfDifferent (string searchString)
		{
			// Skipping an equal value avoids rewriting the field while the user is typing.
			if (this.txtEntry.StringValue.Equals (searchString))
				return;

			this.txtEntry.StringValue = searchString;
		}

		void HandleSearchStringChanged (object sender, EventArgs e)
		{
			// The static string.Equals treats two nulls as equal and does not throw on null, so a
			// null SearchString is compared safely.
			if (string.Equals (this.viewmodel.SearchString, this.txtEntry.StringValue))
				return;

			this.viewmodel.SearchString = this.txtEntry.StringValue;
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing) {
				// Detaches the directly attached key handler first, then disposes every binding
				// and owned control before the base class releases the native view.
				this.txtEntry.KeyReleased -= HandleKeyUp;
				this.allSubscriptions.Dispose ();
			}

			base.Dispose (disposing);
		}
	}
}
