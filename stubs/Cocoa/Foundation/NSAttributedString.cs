// Stand-in for the macOS framework type Foundation.NSAttributedString, headless: text with its attributes.
namespace Foundation
{
	public partial class NSAttributedString : NSObject
	{
		public NSAttributedString (string str)
		{
			Value = str ?? string.Empty;
		}

		public NSAttributedString (string str, NSDictionary attributes) : this (str)
		{
			Attributes = attributes;
		}

		public string Value { get; }

		public NSDictionary Attributes { get; }

		public override string ToString ()
		{
			return Value;
		}
	}
}
