// Stand-in for the macOS framework type CoreAnimation.CAAnimation, headless: it holds its settings, nothing moves.
using Foundation;

namespace CoreAnimation
{
	public partial class CAAnimation : NSObject
	{
		public double Duration { get; set; }

		public bool RemovedOnCompletion { get; set; } = true;

		public CAFillMode FillMode { get; set; }
	}
}
