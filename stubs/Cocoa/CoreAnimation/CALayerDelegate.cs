// Stand-in for the macOS framework type CoreAnimation.CALayerDelegate, headless.
using Foundation;

namespace CoreAnimation
{
	public partial class CALayerDelegate : NSObject
	{
	}
}
