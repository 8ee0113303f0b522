// Stand-in for the token Foundation hands back for a notification observer, headless: disposing it stops the observing.
using System;

namespace Foundation
{
	internal sealed partial class NSObserver : NSObject
	{
		Action remove;

		public NSObserver (Action remove)
		{
			this.remove = remove;
		}

		protected override void Dispose (bool disposing)
		{
			remove?.Invoke ();
			remove = null;
			base.Dispose (disposing);
		}
	}
}
