// Stand-in for the macOS framework type Foundation.NSCoder, headless: nothing is archived here.
namespace Foundation
{
	public partial class NSCoder : NSObject
	{
	}
}
