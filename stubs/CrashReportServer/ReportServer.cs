// Stand-in for the crash report server the reporter uploads to: a small HTTP server on 127.0.0.1 that stores each
// upload in a folder and prints its size and User-Agent.
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace CrashReportServer
{
	public partial class ReportServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener ();
		int count;

		public ReportServer (int port, string folder)
		{
			Folder = Path.GetFullPath (folder);
			listener.Prefixes.Add ($"http://127.0.0.1:{port}/");
		}

		public string Folder { get; }

		public void Start ()
		{
			Directory.CreateDirectory (Folder);
			listener.Start ();
			new Thread (Serve) { IsBackground = true, Name = "Report server" }.Start ();
		}

		void Serve ()
		{
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = listener.GetContext ();
				} catch (HttpListenerException) {
					return;
				} catch (ObjectDisposedException) {
					return;
				}
				var path = Path.Combine (Folder, $"upload-{Interlocked.Increment (ref count)}.zip");
				using (var file = File.Create (path))
					context.Request.InputStream.CopyTo (file);
				Console.WriteLine ($"{context.Request.HttpMethod} {context.Request.Url.AbsolutePath}: {new FileInfo (path).Length} bytes, User-Agent \"{context.Request.UserAgent}\", stored in {path}");
				context.Response.StatusCode = 200;
				context.Response.Close ();
			}
		}

		public void Dispose ()
		{
			listener.Close ();
		}

		/// <summary>Arguments: port (5080), folder for the uploads (uploads).</summary>
		static void Main (string[] args)
		{
			var port = args.Length > 0 ? int.Parse (args [0]) : 5080;
			var server = new ReportServer (port, args.Length > 1 ? args [1] : "uploads");
			server.Start ();
			Console.WriteLine ($"Crash report server on http://127.0.0.1:{port}/, storing uploads in {server.Folder}");
			Thread.Sleep (Timeout.Infinite);
		}
	}
}
