// Stand-in for the macOS framework type Foundation.NSUrl, headless: a URL string; file URLs give their path.
using System;

namespace Foundation
{
	public partial class NSUrl : NSObject
	{
		public NSUrl (string urlString)
		{
			AbsoluteString = urlString ?? string.Empty;
		}

		/// <summary>A file URL for the path; a folder's ends in a slash.</summary>
		public NSUrl (string path, bool isDir)
		{
			var full = System.IO.Path.GetFullPath (path);
			AbsoluteString = new Uri (isDir && !full.EndsWith ("/") ? full + "/" : full).AbsoluteUri;
		}

		public string AbsoluteString { get; }

		public string Path => Uri.TryCreate (AbsoluteString, UriKind.Absolute, out var uri)
			? (uri.IsFile && uri.LocalPath.Length > 1 ? uri.LocalPath.TrimEnd ('/') : uri.IsFile ? uri.LocalPath : uri.AbsolutePath)
			: null;

		public override string ToString ()
		{
			return AbsoluteString;
		}
	}
}
