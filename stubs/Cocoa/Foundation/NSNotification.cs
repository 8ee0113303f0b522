// Stand-in for the macOS framework type Foundation.NSNotification, headless: a name and its sender.
namespace Foundation
{
	public partial class NSNotification : NSObject
	{
		internal NSNotification (string name, NSObject obj)
		{
			Name = name;
			Object = obj;
		}

		public static NSNotification FromName (string name, NSObject obj)
		{
			return new NSNotification (name, obj);
		}

		public string Name { get; }

		public NSObject Object { get; }
	}
}
