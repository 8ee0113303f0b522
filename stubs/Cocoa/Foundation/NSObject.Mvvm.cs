// Stand-in for the macOS framework type Foundation.NSObject, headless: the members the MVVM bindings call.
using System;

namespace Foundation
{
	public partial class NSObject
	{
		/// <summary>Wraps a .NET value as the object a data source hands to AppKit.</summary>
		public static NSObject FromObject (object value)
		{
			switch (value) {
			case null:
				return null;
			case NSObject nsObject:
				return nsObject;
			case string text:
				return new NSString (text);
			default:
				throw new ArgumentException ($"{value.GetType ().FullName} has no Foundation counterpart", nameof (value));
			}
		}
	}
}
