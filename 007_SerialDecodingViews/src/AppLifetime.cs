/*
 * Exit asks the shared AppKit application to terminate, while Shutdown hands off to the
 * bootstrap's own shutdown routine.
 */
using AppKit;
using Velbebex.ViewModels;
using Velbebex.ViewModels.Services.Lifetime;

namespace SerialDecodingViews
{
	public class AppLifetime : IApplicationModel
	{
		public void Exit()
		{
			NSApplication.SharedApplication.Terminate(NSApplication.SharedApplication.Self);
		}

		public void Shutdown()
		{
			Bootstrap.ShutDown();
		}
	}
}
