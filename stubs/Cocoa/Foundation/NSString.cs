// Stand-in for the macOS framework type Foundation.NSString, headless: wraps a .NET string.
namespace Foundation
{
	public partial class NSString : NSObject
	{
		readonly string value;

		public NSString (string value)
		{
			// A null string gives an empty one here; Xamarin's NSString throws instead.
			this.value = value ?? string.Empty;
		}

		public static implicit operator NSString (string value)
		{
			return value == null ? null : new NSString (value);
		}

		public static explicit operator string (NSString value)
		{
			return value?.value;
		}

		public override string ToString ()
		{
			return value;
		}

		public override bool Equals (object obj)
		{
			return obj is NSString other && other.value == value;
		}

		public override int GetHashCode ()
		{
			return value.GetHashCode ();
		}
	}
}
