/*
 * Static helpers that run an action on the main thread through a Cocoa object, and turn a boolean
 * visibility value into a hidden flag.
 */
using System;

using AppKit;
using Foundation;

namespace Velbebex.MVVM.Cocoa
{
	public static class CocoaHelpers
    {

		#region Non-Extension Methods.


		public static void InvokeOnMainThread(NSObject control, Action action)
		{
			control.InvokeOnMainThread(action);
		}
		public static void InvokeOnMainThread(NSView control, Action action)
		{
			// A null view makes the call a silent no-op.
			if (control == null)
			{
				return;
			}

			control.InvokeOnMainThread(action);
		}
		public static Boolean BoolVisibilityToHiddenConverter(Type arg1, Object arg2)
		{
			// True gives false; false or any non-boolean value gives true.
			return (arg2 is Boolean) ? ((Boolean)arg2 == false) : true;
		}


		#endregion Non-Extension Methods.


	}
}
