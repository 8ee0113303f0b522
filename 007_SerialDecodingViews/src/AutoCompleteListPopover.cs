/*
 * Shows an NSPopover holding a one-column list of the view model's items, with an optional search
 * field, add/delete buttons and a clear button. The constructor copies the view model's items into
 * a local collection that the table displays, builds the views, lays them out by flag, then wires
 * the handlers. Typing writes FilterString to the view model and rebuilds the local list from the
 * view model's full list. Picking a row sets SelectedItem and FilterString and closes the popover,
 * while SelectedItem changes from the view model flow back into the field and list. Event
 * subscriptions and most child views go into one CompositeDisposable that Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using AppKit;
using CoreGraphics;
using Velbebex.Common;
using Velbebex.Helpers;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.AutoCompleteListBox;
using Velbebex.Services.Themes;
using Velbebex.ViewModels.Controls;

namespace SerialDecodingViews
{
	public class AutoCompleteListPopover : NSPopover
	{
		/// <summary>
		/// The flags and view model are stored before InitializePopoverView because building the
		/// views reads them. width, 240 by default, fixes both the popover width and each item's
		/// width.
		/// </summary>
		public AutoCompleteListPopover (AutoCompleteListBoxViewModelBase viewModel, bool isSearchable = false, bool isListEditable = false, bool isClearable = false, int width = 240) : base ()
		{
			compositeDisposable_ = new CompositeDisposable ();
			Width_ = width;
			// The collection constructor copies the items, so later filtering clears and refills
			// only this copy. ViewModel.ItemSource stays the full list. A null source gives an
			// empty list.
			if (viewModel.ItemSource != null)
				itemSource_ = new ObservableCollection<AutoCompleteListBoxListItem> (viewModel.ItemSource);
			else
				itemSource_ = new ObservableCollection<AutoCompleteListBoxListItem> ();
			Animates = true;
			IsSearchable = isSearchable;
			IsClearable = isClearable;
			IsListEditable = isListEditable;
			Localizer = VelbebexIoC.Default.Resolve<Localizer> ("VelbebexIoC.DefaultInstanceName");
			// Transient popovers close when the user acts outside them, and closing runs
			// DidCloseHandler.
			Behavior = NSPopoverBehavior.Transient;
			ViewModel = viewModel;
			// Views must exist before constraints reference them, and handlers are attached last
			// because they use table_ and inputField_.
			InitializePopoverView ();
			InitializePopoverConstraints ();
			AttachEvents ();
		}

		void InitializePopoverView ()
		{
			// WantsLayer makes Layer non-null, so the BackgroundColor assignment below can set it.
			popoverView_ = new NSView () {
				WantsLayer = true
			};
			headerViewContainer_ = new ThemedView () {
				BackgroundTheme = ThemeArgs.Pop1,
				TranslatesAutoresizingMaskIntoConstraints = false
			};
			compositeDisposable_.Add (headerViewContainer_);
			// The field is created even when hidden, because the header layout and several
			// handlers refer to it.
			inputField_ = new InsetTextFieldView () {
				Alignment = NSTextAlignment.Left,
				Bordered = true,
				DrawsBackground = false,
				Editable = true,
				FocusRingType = NSFocusRingType.None,
				Font = AppFonts.AutoCompleteListBoxFont,
				Hidden = !IsSearchable,
				InsetTop = InputFieldTopInset,
				Selectable = true,
				StringValue = string.Empty
			};
			((ThemedTextField2)inputField_).TextTheme = ThemeArgs.Pop6;
			inputField_.TranslatesAutoresizingMaskIntoConstraints = false;
			inputField_.HasValidationIcon = false;
			inputField_.WantsLayer = true;
			compositeDisposable_.Add (inputField_);
			popoverView_.Layer.BackgroundColor = ThemeColorExtensions.ToNSColor (ThemeArgs.Pop1).CGColor;
			// This FilterString write happens before AttachEvents, so FilterStringChanged does not
			// run for it, and the local list still holds every item.
			if (ViewModel.SelectedItem != null) {
				inputField_.PlaceholderString = ViewModel.SelectedItem.Name;
				ViewModel.FilterString = ViewModel.SelectedItem.Name;
			}
			inputField_.InsetCell.Scrollable = true;
			inputField_.InsetCell.UsesSingleLineMode = true;
			if (inputField_.Layer != null) {
				inputField_.Layer.BorderColor = ThemeColorExtensions.ToCGColor (ThemeArgs.Accent16);
				inputField_.Layer.BorderWidth = 1f;
			}
			// Enabled reflects CanExecute only at construction. Later updates come from
			// BindCommand, which is attached only for editable lists.
			addButton_ = new ThemedControl () {
				Hidden = !IsListEditable,
				Enabled = ViewModel.AddListItemCommand.CanExecute (null),
				TranslatesAutoresizingMaskIntoConstraints = false,
				IconName = "IconsImages.General_UpButtonPlus_alpha_40x40",
				ImageSize = ButtonContentSize,
				Title = string.Empty
			};
			compositeDisposable_.Add (addButton_);
			deleteButton_ = new ThemedControl () {
				Hidden = !IsListEditable,
				Enabled = ViewModel.DeleteListItemCommand.CanExecute (null),
				TranslatesAutoresizingMaskIntoConstraints = false,
				IconName = "IconsImages.General_DownButtonMinus_alpha_40x40",
				ImageSize = ButtonContentSize,
				Title = string.Empty
			};
			compositeDisposable_.Add (deleteButton_);
			table_ = new DataTableView<AutoCompleteListBoxListItem> (itemSource_, CreateItemView, false) {
				PageSize = 0,
				UsesAutomaticRowHeights = true,
				TargetColumnCount = 1,
				SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.Regular,
				ColumnWidth = TableColumnWidth,
				IntercellSpacing = new CGSize (0f, SpacingMetrics.LeadingInset)
			};
			// This selection happens before SelectionChanged is subscribed, so it does not close
			// the popover. AttachTableToScroller later scrolls it into view.
			if (ViewModel.SelectedItem != null)
				table_.SelectRow (itemSource_.IndexOf (ViewModel.SelectedItem), false);
			compositeDisposable_.Add (table_);
			scroller_ = new ThemedScrollView () {
				TranslatesAutoresizingMaskIntoConstraints = false,
				HasVerticalScroller = true,
				HasHorizontalScroller = false,
				AutohidesScrollers = true,
				Theme = ThemeArgs.Pop2
			};
			compositeDisposable_.Add (scroller_);
			// SetStateOfClearButton reads inputField_, which is already built at this point.
			clearButton_ = ControlFactory.MakeButton (compositeDisposable_, popoverView_, 22, false);
			clearButton_.Hidden = !IsClearable;
			SetStateOfClearButton ();
			popoverViewController_ = new NSViewController () {
				View = popoverView_
			};
			ContentViewController = popoverViewController_;
			AttachTableToScroller ();
		}

		void AttachEvents ()
		{
			table_.SelectionChanged += TableView_SelectionChanged;
			// Each subscription is paired with a disposable that removes it, so disposing the
			// composite detaches every handler.
			compositeDisposable_.Add (Disposable.Create (() => table_.SelectionChanged -= TableView_SelectionChanged));
			// Runs SelectedItemChanged against the view model's SelectedItem property. The
			// returned disposable is kept so the link ends on Dispose.
			compositeDisposable_.Add (ViewModel.AttachMethodUp<AutoCompleteListBoxViewModelBase, AutoCompleteListBoxListItem> (() => ViewModel.SelectedItem, SelectedItemChanged));
			if (IsSearchable) {
				inputField_.Changed += InputField_Changed;
				compositeDisposable_.Add (Disposable.Create (() => inputField_.Changed -= InputField_Changed));
				inputField_.EditingEnded += InputField_EditingEnded;
				compositeDisposable_.Add (Disposable.Create (() => inputField_.EditingEnded -= InputField_EditingEnded));
				// Only searchable popovers follow FilterString, since only they have a visible
				// field whose placeholder it updates.
				compositeDisposable_.Add (ViewModel.AttachMethodUp<AutoCompleteListBoxViewModelBase, string> (() => ViewModel.FilterString, FilterStringChanged));
			}
			if (IsClearable) {
				clearButton_.Clicked += ClearButton_Click;
				compositeDisposable_.Add (Disposable.Create (() => clearButton_.Clicked -= ClearButton_Click));
				ControlFactory.LocalizeButton (clearButton_, "Legacy.key.Clear", compositeDisposable_);
			}
			if (IsListEditable) {
				compositeDisposable_.Add (CommandBindingExtensions.BindCommand<ThemedControl> (addButton_, ViewModel.AddListItemCommand));
				compositeDisposable_.Add (CommandBindingExtensions.BindCommand<ThemedControl> (deleteButton_, ViewModel.DeleteListItemCommand));
			}

			// Suppress DidClose before disposing of CompositeDisposable to prevent postponed or repeated handling.
			didCloseHandler_ += DidCloseHandler;
			compositeDisposable_.Add (Disposable.Create (() => didCloseHandler_ -= DidCloseHandler));
			// The returned observer is kept in the composite, so disposing it stops DidClose
			// notifications.
			compositeDisposable_.Add (NSPopover.Notifications.ObserveDidClose (this, didCloseHandler_));
		}

		void InitializePopoverConstraints ()
		{
			popoverView_.AddSubview (scroller_);
			// The popover has a fixed size of Width_ by 161. The scroller is indented on the left
			// and runs to the right edge.
			popoverView_.AddConstraints (new NSLayoutConstraint[] {
				// Global constraints
				NSLayoutConstraint.Create (popoverView_, NSLayoutAttribute.Width, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, Width_),
				NSLayoutConstraint.Create (popoverView_, NSLayoutAttribute.Height, NSLayoutRelation.Equal, null, NSLayoutAttribute.NoAttribute, 1, 161),
				NSLayoutConstraint.Create (scroller_, NSLayoutAttribute.Left, NSLayoutRelation.Equal, popoverView_, NSLayoutAttribute.Left, 1, SpacingMetrics.Column2Offset),
				NSLayoutConstraint.Create (scroller_, NSLayoutAttribute.Right, NSLayoutRelation.Equal, popoverView_, NSLayoutAttribute.Right, 1, 0)
			});
			// The header row is laid out left to right as delete button, input field, add button.
			// The buttons are fixed at 22 wide. Hidden controls keep their slots, so a searchable
			// but non-editable popover still reserves both button widths.
			if (IsListEditable || IsSearchable) {
				popoverView_.AddSubview (headerViewContainer_);
				headerViewContainer_.AddSubview (addButton_);
				headerViewContainer_.AddSubview (deleteButton_);
				headerViewContainer_.AddSubview (inputField_);
				popoverView_.AddConstraints (new NSLayoutConstraint[] {
					NSLayoutConstraint.Create (headerViewContainer_, NSLayoutAttribute.Top, NSLayoutRelation.Equal, popoverView_, NSLayoutAttribute.Top, 1, SpacingMetrics.LeadingInset),
					NSLayoutConstraint.Create (headerViewContainer_, NSLayoutAttribute.Left, NSLayoutRelation.Equal, popoverView_, NSLayoutAttribute.Left, 1, SpacingMetrics.Column2Offset),
					NSLayoutConstraint.Create (headerViewContainer_, NSLayoutAttribute.Right, NSLayoutRelation.Equal, popoverView_, NSLayoutAttribute.Right, 1, -SpacingMetrics.Column2Offset),
					NSLayoutConstraint.Create (scroller_, NSLayoutAttribute.Top, NSLayoutRelation.Equal, headerViewContainer_, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset)
				});
				headerViewContainer_.AddConstraints (new NSLayoutConstraint[] {
					NSLayoutConstraint.Create (deleteButton_, NSLayoutAttribute.Top, NSLayoutRelation.Equal, headerViewContainer_, NSLayoutAttribute.Top, 1, 0),
					NSLayoutConstraint.Create (deleteButton_, NSLayoutAttribute.Left, NSLayoutRelation.Equal, headerViewContainer_, NSLayoutAttribute.Left, 1, 0),
					NSLayoutConstraint.Create (deleteButton_, NSLayoutAttribute.Right, NSLayoutRelation.Equal, inputField_, NSLayoutAttribute.Left, 1, -SpacingMetrics.LeadingInset),
					NSLayoutConstraint.Create (deleteButton_, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, headerViewContainer_, NSLayoutAttribute.Bottom, 1, 0),
					NSLayoutConstraint.Create (deleteButton_, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 22),
					NSLayoutConstraint.Create (deleteButton_, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22),
					NSLayoutConstraint.Create (inputField_, NSLayoutAttribute.Top, NSLayoutRelation.Equal, headerViewContainer_, NSLayoutAttribute.Top, 1, 0),
					NSLayoutConstraint.Create (inputField_, NSLayoutAttribute.Right, NSLayoutRelation.Equal, addButton_, NSLayoutAttribute.Left, 1, -SpacingMetrics.LeadingInset),
					NSLayoutConstraint.Create (inputField_, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, headerViewContainer_, NSLayoutAttribute.Bottom, 1, 0),
					NSLayoutConstraint.Create (addButton_, NSLayoutAttribute.Top, NSLayoutRelation.Equal, headerViewContainer_, NSLayoutAttribute.Top, 1, 0),
					NSLayoutConstraint.Create (addButton_, NSLayoutAttribute.Right, NSLayoutRelation.Equal, headerViewContainer_, NSLayoutAttribute.Right, 1, 0),
					NSLayoutConstraint.Create (addButton_, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, headerViewContainer_, NSLayoutAttribute.Bottom, 1, 0),
					NSLayoutConstraint.Create (addButton_, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 22)
				});
			} else {
				// Without a header, the scroller starts directly below the top inset.
				popoverView_.AddConstraint (NSLayoutConstraint.Create (scroller_, NSLayoutAttribute.Top, NSLayoutRelation.Equal, popoverView_, NSLayoutAttribute.Top, 1, SpacingMetrics.LeadingInset));
			}

			// When clearable, the clear button sits below the scroller and is pinned to the
			// bottom, so it decides where the scroller ends. Otherwise the scroller reaches down
			// to the bottom inset.
			if (IsClearable) {
				popoverView_.AddConstraints (new NSLayoutConstraint[] {
					NSLayoutConstraint.Create (clearButton_, NSLayoutAttribute.Top, NSLayoutRelation.Equal, scroller_, NSLayoutAttribute.Bottom, 1, SpacingMetrics.LeadingInset),
					NSLayoutConstraint.Create (clearButton_, NSLayoutAttribute.Right, NSLayoutRelation.Equal, popoverView_, NSLayoutAttribute.Right, 1, -SpacingMetrics.Column2Offset),
					NSLayoutConstraint.Create (clearButton_, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, popoverView_, NSLayoutAttribute.Bottom, 1, -SpacingMetrics.LeadingInset),
					NSLayoutConstraint.Create (clearButton_, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, LayoutMetrics.SecondaryMargin),
					NSLayoutConstraint.Create (clearButton_, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 22)
				});
			} else {
				popoverView_.AddConstraint (NSLayoutConstraint.Create (scroller_, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, popoverView_, NSLayoutAttribute.Bottom, 1, -SpacingMetrics.LeadingInset));
			}
		}

		void AttachTableToScroller ()
		{
			scroller_.DocumentView = table_;
			// With no selection, SelectedRow is -1.
			table_.ScrollRowToVisible (table_.SelectedRow);
		}

		/// <summary>
		/// Builds the read-only, word-wrapped cell the table shows for one item.
		/// </summary>
		ThemedTextField2 CreateItemView (AutoCompleteListBoxListItem item)
		{
			InsetTextFieldView name = new InsetTextFieldView () {
				Bordered = true,
				DrawsBackground = false,
				Editable = false,
				Enabled = true,
				Font = AppFonts.AutoCompleteListBoxFont,
				LineBreakMode = NSLineBreakMode.ByWordWrapping,
				InsetLeft = SpacingMetrics.LeadingInset,
				InsetTop = CellVerticalInset,
				InsetRight = SpacingMetrics.LeadingInset,
				InsetBottom = CellVerticalInset,
				HasValidationIcon = true,
				StringValue = item.Name,
				WantsLayer = true,
				Layer = { CornerRadius = (nfloat)IndicatorStyle.CornerRadiusLarge, BorderColor = ThemeColorExtensions.ToCGColor (ThemeArgs.Accent16), BorderWidth = 1 }
			};
			((ThemedTextField2)name).TextTheme = ThemeArgs.Pop5;
			// With the default width of 240 and a Column2Offset of N, each cell is 240 − 2N wide.
			// The cast drops any fraction of the offset.
			int width = Width_ - 2 * (int)SpacingMetrics.Column2Offset;

			name.AddConstraint (NSLayoutConstraint.Create (name, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, width));
			return name;
		}

		void DidCloseHandler (object sender, NSPopoverCloseEventArgs e)
		{
			// If the user typed text but chose nothing, closing resets the field and view model,
			// so the next opening shows the full list.
			if (ViewModel.SelectedItem == null && !string.IsNullOrWhiteSpace (ViewModel.FilterString))
				ClearSelectionAndFilter ();
		}

		void FilterStringChanged (string obj)
		{
			// Only a blank filter reaches the placeholder, replacing the selected name shown
			// there. Non-blank filters leave the placeholder unchanged.
			if (string.IsNullOrWhiteSpace (obj))
				inputField_.PlaceholderString = obj;
		}

		void TableView_SelectionChanged (object sender, EventArgs e)
		{
			var table = sender as DataTableView<AutoCompleteListBoxListItem>;
			if (table == null)
				return;
			int row = (int)table.SelectedRow;
			// A row outside the list, such as -1 when nothing is selected, leaves the view model
			// untouched, but the popover still scrolls and closes.
			if (0 <= row && row < itemSource_.Count) {
				// The choice narrows itemSource_ to its name, so the row is read before it.
				var item = itemSource_[row];
				ViewModel.SelectedItem = item;
				ViewModel.FilterString = item.Name;
			}
			table_.ScrollRowToVisible (table_.SelectedRow);
			Close ();
		}

		void InputField_Changed (object sender, EventArgs e)
		{
			// The comparison skips writing an unchanged value back to the view model.
			if (ViewModel.FilterString != inputField_.StringValue)
				ViewModel.FilterString = inputField_.StringValue;
			FilterList (inputField_.StringValue);
			SetStateOfClearButton ();
		}

		void InputField_EditingEnded (object sender, EventArgs e)
		{
			// Exactly one match with non-blank text is taken as the choice when editing ends. For
			// example, typing until one item remains selects that item, and SelectedItemChanged
			// then fills in its full name. Zero or several matches do nothing.
			switch (itemSource_.Count) {
			case 1 when !string.IsNullOrWhiteSpace (inputField_.StringValue):
				ViewModel.SelectedItem = itemSource_[0];
				Close ();
				break;
			}
		}

		/// <summary>
		/// Rebuilds the displayed list in place, so the table bound to itemSource_ sees the change.
		/// </summary>
		void FilterList (string text)
		{
			itemSource_.Clear ();
			List<AutoCompleteListBoxListItem> filteredList = new List<AutoCompleteListBoxListItem> ();
			if (ViewModel.ItemSource != null)
			foreach (var item in ViewModel.ItemSource) {
				// Matching is a case-insensitive substring test under the current culture. Null or
				// empty text keeps every item, but whitespace-only text is not empty and keeps
				// only names containing it.
				if (string.IsNullOrEmpty (text) || item.Name.Contains (text, StringComparison.CurrentCultureIgnoreCase))
					filteredList.Add (item);
			}
			// The comparer gets the filter text, so the order can depend on what was typed.
			filteredList.Sort (new AutoCompleteListBoxComparer { Filter = text });
			foreach (var item in filteredList)
				itemSource_.Add (item);
		}

		private void SetStateOfClearButton ()
		{
			// The button is enabled when an item is selected, or, with no selection, when the
			// field has text.
			if (clearButton_ != null)
				clearButton_.Enabled = ViewModel.SelectedItem != null
									 ? true
									 : !string.IsNullOrEmpty (inputField_.StringValue);
		}

		void SelectedItemChanged (AutoCompleteListBoxListItem obj)
		{
			UpdateInputFromSelectedItem ();
		}

		private void UpdateInputFromSelectedItem ()
		{
			// With no selection, the field is emptied and ClearSelectionAndFilter resets the view
			// model and shows all items. With a selection, the field shows its name, the list
			// narrows to names containing it, and its row is selected.
			if (ViewModel.SelectedItem == null) {
				if (inputField_ != null) {
					inputField_.StringValue = string.Empty;
					ClearSelectionAndFilter ();
				}
			} else if (inputField_ != null) {
				inputField_.StringValue = ViewModel.SelectedItem.Name;
				FilterList (inputField_.StringValue);
				table_.SelectRow (itemSource_.IndexOf (ViewModel.SelectedItem), false);
			}
			SetStateOfClearButton ();
		}

		void ClearButton_Click (object sender, EventArgs e)
		{
			ClearSelectionAndFilter ();
			Close ();
		}

		private void ClearSelectionAndFilter ()
		{
			// SelectedItem is cleared first. FilterList(null) then refills the list with every
			// item, because null matches like empty text.
			ViewModel.SelectedItem = null;
			ViewModel.FilterString = string.Empty;
			inputField_.StringValue = string.Empty;
			FilterList (null);
		}

		protected override void Dispose (bool disposing)
		{
			// Managed resources are released only on an explicit dispose. This detaches the
			// handlers and disposes the views registered in the composite.
			if (disposing)
				compositeDisposable_.Dispose ();
			base.Dispose (disposing);
		}

		NSView popoverView_;
		ThemedView headerViewContainer_;
		InsetTextFieldView inputField_;
		ThemedControl addButton_;
		ThemedControl deleteButton_;
		ThemedButton3 clearButton_;
		ThemedScrollView scroller_;
		DataTableView<AutoCompleteListBoxListItem> table_;
		NSViewController popoverViewController_;
		readonly Localizer Localizer;
		/// <summary>
		/// This holds the filtered copy the table shows, while ViewModel.ItemSource keeps the
		/// unfiltered items.
		/// </summary>
		readonly ObservableCollection<AutoCompleteListBoxListItem> itemSource_;
		/// <summary>
		/// These flags are fixed at construction and decide which controls are laid out and which
		/// handlers attach.
		/// </summary>
		readonly bool IsSearchable;
		readonly bool IsListEditable;
		readonly bool IsClearable;
		readonly AutoCompleteListBoxViewModelBase ViewModel;
		readonly CompositeDisposable compositeDisposable_;
		static readonly nfloat InputFieldTopInset = 2;
		/// <summary>
		/// Computed once for all instances from the shared table, less the leading inset.
		/// </summary>
		static readonly nfloat TableColumnWidth = ConstantTable.GetValue (11) - SpacingMetrics.LeadingInset;
		static readonly nfloat CellVerticalInset = 1;
		static readonly CGSize ButtonContentSize = new CGSize (18, 18);
		readonly int Width_;
		/// <summary>
		/// This holds the delegate passed to the DidClose observer.
		/// </summary>
		EventHandler<NSPopoverCloseEventArgs> didCloseHandler_;
	}
}
