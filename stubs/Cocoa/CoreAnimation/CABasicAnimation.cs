// Stand-in for the macOS framework type CoreAnimation.CABasicAnimation, headless.
using Foundation;

namespace CoreAnimation
{
	public partial class CABasicAnimation : CAAnimation
	{
		public static CABasicAnimation FromKeyPath (string keyPath)
		{
			return new CABasicAnimation { KeyPath = keyPath };
		}

		public string KeyPath { get; private set; }

		public NSObject From { get; set; }

		public NSObject To { get; set; }
	}
}
