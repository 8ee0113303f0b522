// Stand-in for the macOS framework type AppKit.NSSavePanel, headless: RunModal prints the panel's title and takes the
// path typed on the next input line; an empty line cancels.
using System;
using Foundation;

namespace AppKit
{
	public partial class NSSavePanel : NSPanel
	{
		public NSSavePanel ()
		{
		}

		public NSSavePanel (IntPtr handle) : base (handle)
		{
		}

		public virtual string Message { get; set; } = string.Empty;

		public virtual string NameFieldStringValue { get; set; } = string.Empty;

		public virtual NSUrl DirectoryUrl { get; set; }

		public virtual string[] AllowedFileTypes { get; set; }

		public virtual bool CanCreateDirectories { get; set; }

		public virtual NSView AccessoryView { get; set; }

		public NSUrl Url { get; protected set; }

		/// <summary>Gives OK with the typed path as Url, or Cancel.</summary>
		public virtual nint RunModal ()
		{
			var prompt = $"{GetType ().Name} \"{Title}\"";
			if (!string.IsNullOrEmpty (Message))
				prompt += $" ({Message})";
			if (!string.IsNullOrEmpty (NameFieldStringValue))
				prompt += $" [{NameFieldStringValue}]";
			var path = NSApplication.SharedApplication.HostPrompt (prompt + ": type a path, or an empty line to cancel");
			if (path == null)
				return (nint)(long)NSModalResponse.Cancel;
			Chosen (path);
			return (nint)(long)NSModalResponse.OK;
		}

		/// <summary>Takes the typed path as the panel's choice.</summary>
		protected virtual void Chosen (string path)
		{
			Url = new NSUrl (path, false);
		}
	}
}
