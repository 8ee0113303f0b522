// Stand-in for the macOS framework type Foundation.NSObject, headless: a plain managed object.
using System;

namespace Foundation
{
	public partial class NSObject : IDisposable
	{
		public NSObject ()
		{
		}

		public NSObject (IntPtr handle)
		{
			Handle = handle;
		}

		public IntPtr Handle { get; protected set; }

		public void InvokeOnMainThread (Action action)
		{
			AppKit.NSApplication.SharedApplication.RunOnMainThread (action);
		}

		public void BeginInvokeOnMainThread (Action action)
		{
			AppKit.NSApplication.SharedApplication.PostToMainThread (action);
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		/// <summary>
		/// Empty in this stub; Xamarin's NSObject releases its native object here.
		/// </summary>
		protected virtual void Dispose (bool disposing)
		{
		}
	}
}
