using Velbebex.WebServices;

namespace Velbebex.ErrorReporting.Reactive
{
	/// <summary>The User-Agent of error reports.</summary>
	public class ReactiveUserAgentHelper : UserAgentHelper<ReactiveUserAgentHelper>
	{
	}
}
