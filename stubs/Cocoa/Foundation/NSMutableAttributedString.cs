// Stand-in for the macOS framework type Foundation.NSMutableAttributedString, headless: attributes added over ranges are held in order.
using System.Collections.Generic;

namespace Foundation
{
	public partial class NSMutableAttributedString : NSAttributedString
	{
		readonly List<(NSString Name, NSObject Value, NSRange Range)> addedAttributes = new List<(NSString, NSObject, NSRange)> ();

		public NSMutableAttributedString (string str) : base (str)
		{
		}

		public IReadOnlyList<(NSString Name, NSObject Value, NSRange Range)> AddedAttributes => addedAttributes;

		public void AddAttribute (NSString attributeName, NSObject value, NSRange range)
		{
			addedAttributes.Add ((attributeName, value, range));
		}
	}
}
