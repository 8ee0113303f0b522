// Stand-in for the macOS framework type Foundation.NSSortDescriptor, headless.
namespace Foundation
{
	public partial class NSSortDescriptor : NSObject
	{
		public NSSortDescriptor (string key, bool ascending)
		{
			Key = key;
			Ascending = ascending;
		}

		public string Key { get; }

		public bool Ascending { get; }
	}
}
