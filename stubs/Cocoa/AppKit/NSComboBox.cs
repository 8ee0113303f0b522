// Stand-in for the macOS framework type AppKit.NSComboBox, headless: a text field whose items come from its data source.
using System;
using CoreGraphics;

namespace AppKit
{
	public partial class NSComboBox : NSTextField
	{
		public NSComboBox ()
		{
		}

		public NSComboBox (CGRect frameRect) : base (frameRect)
		{
		}

		public NSComboBox (IntPtr handle) : base (handle)
		{
		}

		public event EventHandler SelectionChanged;

		public virtual bool UsesDataSource { get; set; }

		public virtual NSComboBoxDataSource DataSource { get; set; }

		public virtual nint SelectedIndex { get; private set; } = -1;

		public virtual nint Count => UsesDataSource ? (DataSource != null ? DataSource.ItemCount (this) : 0) : items.Count;

		/// <summary>Nothing is cached: the items are read from the data source when needed; a selection past the end is cleared.</summary>
		public virtual void ReloadData ()
		{
			if (SelectedIndex >= Count)
				SelectedIndex = -1;
		}

		/// <summary>Selects the item and shows it in the field; an index off the list clears the selection. As in AppKit, no selection change is sent.</summary>
		public virtual void SelectItem (nint index)
		{
			SelectedIndex = index >= 0 && index < Count ? index : -1;
			if (SelectedIndex >= 0)
				StringValue = ItemAt (SelectedIndex)?.ToString () ?? string.Empty;
		}

		/// <summary>Typing an item's text chooses that item, as picking it from the list would.</summary>
		internal override bool HostType (string text)
		{
			var index = UsesDataSource && DataSource != null ? DataSource.IndexOfItem (this, text) : -1;
			if (!base.HostType (text))
				return false;
			if (index >= 0) {
				SelectItem (index);
				SelectionChanged?.Invoke (this, EventArgs.Empty);
			}
			return true;
		}
	}
}
