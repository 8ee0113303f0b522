// Stand-in for the macOS framework type Foundation.NSProcessInfo, headless: the running process's name.
using System.Diagnostics;

namespace Foundation
{
	public partial class NSProcessInfo : NSObject
	{
		public static NSProcessInfo ProcessInfo { get; } = new NSProcessInfo ();

		public virtual string ProcessName => Process.GetCurrentProcess ().ProcessName;
	}
}
