// Stand-in for the macOS framework type Foundation.NSObject, headless: the object itself as Self.
namespace Foundation
{
	public partial class NSObject
	{
		public NSObject Self => this;
	}
}
