// Stand-in for the macOS framework type AppKit.NSComboBoxDataSource, headless: the items of a combo box; the defaults give none.
using Foundation;

namespace AppKit
{
	public partial class NSComboBoxDataSource : NSObject
	{
		public virtual NSObject ObjectValueForItem (NSComboBox comboBox, nint index)
		{
			return null;
		}

		public virtual nint IndexOfItem (NSComboBox comboBox, string value)
		{
			return -1;
		}

		public virtual nint ItemCount (NSComboBox comboBox)
		{
			return 0;
		}

		public virtual string CompletedString (NSComboBox comboBox, string uncompletedString)
		{
			return null;
		}
	}
}
