// Stand-in for the macOS framework type Foundation.NSNotificationEventArgs, headless.
using System;

namespace Foundation
{
	public partial class NSNotificationEventArgs : EventArgs
	{
		public NSNotificationEventArgs (NSNotification notification)
		{
			Notification = notification;
		}

		public NSNotification Notification { get; }
	}
}
