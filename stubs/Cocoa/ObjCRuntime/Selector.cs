// Stand-in for the macOS framework type ObjCRuntime.Selector, headless: it holds the method name it is made from.
namespace ObjCRuntime
{
	public partial class Selector
	{
		public Selector (string name)
		{
			Name = name;
		}

		public string Name { get; }
	}
}
