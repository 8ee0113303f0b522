// Stand-in for the macOS framework type AppKit.NSComboBox, headless: without a data source the box holds its own
// list of items.
using System;
using System.Collections.Generic;
using Foundation;

namespace AppKit
{
	public partial class NSComboBox
	{
		readonly List<NSObject> items = new List<NSObject> ();

		public virtual NSObject SelectedValue => SelectedIndex >= 0 ? ItemAt (SelectedIndex) as NSObject : null;

		public virtual void Add (NSObject value)
		{
			items.Add (value);
		}

		public virtual void RemoveAll ()
		{
			items.Clear ();
			SelectedIndex = -1;
		}

		object ItemAt (nint index)
		{
			if (UsesDataSource)
				return DataSource?.ObjectValueForItem (this, index);
			return index >= 0 && index < items.Count ? items[(int)index] : null;
		}
	}
}
