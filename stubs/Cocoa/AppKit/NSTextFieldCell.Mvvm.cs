// Stand-in for the macOS framework type AppKit.NSTextFieldCell, headless: the members the MVVM bindings call.
namespace AppKit
{
	public partial class NSTextFieldCell
	{
		public virtual string StringValue { get; set; } = string.Empty;
	}
}
