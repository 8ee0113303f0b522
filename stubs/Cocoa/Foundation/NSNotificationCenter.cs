// Stand-in for the macOS framework type Foundation.NSNotificationCenter, headless: observers by name and sender; nothing here posts the window notifications they wait for.
using System;
using System.Collections.Generic;

namespace Foundation
{
	public partial class NSNotificationCenter : NSObject
	{
		readonly List<(NSObject Token, string Name, NSObject Sender, Action<NSNotification> Handler)> observers = new List<(NSObject, string, NSObject, Action<NSNotification>)> ();

		public static NSNotificationCenter DefaultCenter { get; } = new NSNotificationCenter ();

		public NSObject AddObserver (NSString aName, Action<NSNotification> notify, NSObject fromObject)
		{
			NSObject token = null;
			token = new NSObserver (() => RemoveObserver (token));
			lock (observers)
				observers.Add ((token, aName?.ToString (), fromObject, notify));
			return token;
		}

		public void RemoveObserver (NSObject observer)
		{
			lock (observers)
				observers.RemoveAll (o => o.Token == observer);
		}
	}
}
