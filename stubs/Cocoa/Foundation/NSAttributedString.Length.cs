// Stand-in for the macOS framework type Foundation.NSAttributedString, headless: its length in characters.
namespace Foundation
{
	public partial class NSAttributedString
	{
		public nint Length => Value.Length;
	}
}
