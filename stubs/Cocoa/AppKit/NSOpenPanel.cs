// Stand-in for the macOS framework type AppKit.NSOpenPanel, headless: see NSSavePanel; the typed path is the one chosen.
using System;
using Foundation;

namespace AppKit
{
	public partial class NSOpenPanel : NSSavePanel
	{
		public NSOpenPanel ()
		{
		}

		public NSOpenPanel (IntPtr handle) : base (handle)
		{
		}

		public virtual bool AllowsMultipleSelection { get; set; }

		public virtual bool CanChooseFiles { get; set; } = true;

		public virtual bool CanChooseDirectories { get; set; }

		public NSUrl[] Urls { get; private set; } = new NSUrl[0];

		public string Filename => Url?.Path;

		public string Directory {
			get => DirectoryUrl?.Path;
			set => DirectoryUrl = value == null ? null : new NSUrl (value, true);
		}

		protected override void Chosen (string path)
		{
			Url = new NSUrl (path, CanChooseDirectories && System.IO.Directory.Exists (path));
			Urls = new [] { Url };
		}
	}
}
