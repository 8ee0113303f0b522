// Stand-in for the macOS framework type AppKit.NSApplication, headless: NSApplication.Main for a storyboard app. It reads
// Main.storyboard beside the program, creates the class the application scene names as delegate and the initial
// controller, shows that controller's view in a window, then runs.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Foundation;

namespace AppKit
{
	public partial class NSApplication
	{
		public static void Main (string[] args)
		{
			var app = SharedApplication;
			if (app.mainThread == null)
				Init ();
			var storyboard = XDocument.Load (Path.Combine (AppContext.BaseDirectory, "Main.storyboard"));
			var elements = storyboard.Descendants ().Where (e => e.Attribute ("id") != null).ToDictionary (e => (string)e.Attribute ("id"));

			var delegateOutlet = storyboard.Descendants ("application").Descendants ("outlet").FirstOrDefault (o => (string)o.Attribute ("property") == "delegate");
			if (delegateOutlet != null)
				app.Delegate = (NSApplicationDelegate)Activator.CreateInstance (RegisteredType ((string)elements [(string)delegateOutlet.Attribute ("destination")].Attribute ("customClass")));

			var initial = elements [(string)storyboard.Root.Attribute ("initialViewController")];
			if (initial.Name != "viewController")
				throw new NotSupportedException ("The initial controller of Main.storyboard must be a viewController here: " + initial.Name);
			var type = RegisteredType ((string)initial.Attribute ("customClass")) ?? typeof (NSViewController);
			var controller = (NSViewController)Activator.CreateInstance (type, IntPtr.Zero);
			var window = new NSWindow ();
			window.ContentViewController = controller;
			window.Title = controller.Title ?? string.Empty;
			window.MakeKeyAndOrderFront (app);

			app.Run ();
		}

		/// <summary>The class registered under the name, or named so, in the program's assemblies.</summary>
		static Type RegisteredType (string name)
		{
			if (name == null)
				return null;
			var assemblies = AppDomain.CurrentDomain.GetAssemblies ().OrderBy (a => a == Assembly.GetEntryAssembly () ? 0 : 1);
			foreach (var assembly in assemblies) {
				Type[] types;
				try {
					types = assembly.GetTypes ();
				} catch (ReflectionTypeLoadException e) {
					types = e.Types.Where (t => t != null).ToArray ();
				}
				var type = types.FirstOrDefault (t => t.GetCustomAttribute<RegisterAttribute> ()?.Name == name)
					?? types.FirstOrDefault (t => t.Name == name && typeof (NSObject).IsAssignableFrom (t));
				if (type != null)
					return type;
			}
			throw new TypeLoadException ("No class is registered as " + name);
		}
	}
}
