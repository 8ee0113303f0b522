// Stand-in for the macOS framework type AppKit.NSApplication, headless: an action goes to the method exported under its selector.
using System.Linq;
using System.Reflection;
using Foundation;
using ObjCRuntime;

namespace AppKit
{
	public partial class NSApplication
	{
		/// <summary>
		/// Sends the action to the target, or with no target to the sender; true when it had a
		/// method exported under the selector.
		/// </summary>
		public bool SendAction (Selector theAction, NSObject theTarget, NSObject sender)
		{
			var target = theTarget ?? sender;
			var method = target?.GetType ()
				.GetMethods (BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
				.FirstOrDefault (m => m.GetCustomAttribute<ExportAttribute> ()?.Selector == theAction.Name && m.GetParameters ().Length == 1);
			if (method == null)
				return false;
			method.Invoke (target, new object [] { sender });
			return true;
		}
	}
}
