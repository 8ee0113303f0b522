// Stand-in for the macOS framework type AppKit.NSSecureTextField, headless: a text field for a password.
namespace AppKit
{
	public partial class NSSecureTextField : NSTextField
	{
	}
}
