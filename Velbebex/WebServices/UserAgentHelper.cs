using System.Reflection;
using System.Runtime.InteropServices;

namespace Velbebex.WebServices
{
	/// <summary>
	/// One shared instance per helper type, giving the User-Agent that web requests carry: the
	/// program's name and version and the operating system.
	/// </summary>
	public abstract class UserAgentHelper<T> where T : UserAgentHelper<T>, new()
	{
		public static T Instance { get; } = new T();

		public string UserAgent
		{
			get
			{
				var program = (Assembly.GetEntryAssembly() ?? typeof(T).Assembly).GetName();
				return $"{program.Name}/{program.Version} ({RuntimeInformation.OSDescription})";
			}
		}
	}
}
