/*
 * Tests the crash reporter's report text, its send or delete handling and its saved restart
 * preference, using files in a temporary folder. The constructor points preferences at that folder
 * through an environment variable before initialising resources, and Dispose deletes the folder
 * with all it holds. xUnit makes a new instance for each test, so each test has its own folder.
 * MakeReport writes a zip with the given entries for BuildReport and HandleReport to read.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using CrashReporter.Common;
using CrashReporter.Common.CrashPreferences;
using CrashReportServer;
using Velbebex.Common.Preferences;
using Xunit;

namespace Velbebex.Tests
{
	public class CrashReporterTests : IDisposable
	{
		readonly string folder = Directory.CreateTempSubdirectory ("crash").FullName;

		public CrashReporterTests ()
		{
			Environment.SetEnvironmentVariable ("VELBEBEX_PREFERENCES_DIR", folder);
			Bootstrap.InitialiseResources ();
		}

		public void Dispose ()
		{
			Directory.Delete (folder, true);
		}

		/// <summary>
		/// Each tuple becomes one zip entry with that name and text; the archive is closed when the
		/// using block ends, before the path is returned.
		/// </summary>
		string MakeReport (params (string Name, string Content)[] entries)
		{
			var path = Path.Combine (folder, "report.zip");
			using (var zip = ZipFile.Open (path, ZipArchiveMode.Create))
				foreach (var (name, content) in entries)
					using (var writer = new StreamWriter (zip.CreateEntry (name).Open ()))
						writer.Write (content);
			return path;
		}

		[Fact]
		public void ReportListsEachEntryWithItsContent ()
		{
			var zip = MakeReport (("info.xml", "<report><a>1</a></report>"), ("log.txt", "crashed here"), ("dump.bin", "\u0001\u0002"));

			var report = ReportBuilder.BuildReport (zip, new CrashReporterResourceManager (CultureInfo.InvariantCulture), out var error);

			Assert.Equal ("", error);
			// Each entry gives "File:", "Content:", its content and a blank line; XML is laid out
			// with two-space indents and binary content shows as "Binary". The final two empty
			// strings make the report end with a newline after the last blank line.
			Assert.Equal (string.Join (Environment.NewLine,
				"File: info.xml", "Content:", "<report>", "  <a>1</a>", "</report>", "",
				"File: log.txt", "Content:", "crashed here", "",
				"File: dump.bin", "Content:", "Binary", "", ""), report);
		}

		[Fact]
		public void ReportOfAFileThatIsNoZipGivesTheError ()
		{
			var path = Path.Combine (folder, "report.zip");
			File.WriteAllText (path, "not a zip");

			var report = ReportBuilder.BuildReport (path, new CrashReporterResourceManager (CultureInfo.InvariantCulture), out var error);

			Assert.NotEqual ("", error);
			// A file that is not a zip gives a non-empty error, and the report text includes that
			// error.
			Assert.Contains (error, report);
		}

		[Fact]
		public void SendUploadsTheReportToTheServerAndKeepsIt ()
		{
			var zip = MakeReport (("log.txt", "crashed here"));
			// Binding to port 0 lets the system pick a free port; the listener is stopped so
			// ReportServer can bind to the same port.
			var listener = new TcpListener (IPAddress.Loopback, 0);
			listener.Start ();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop ();
			using var server = new ReportServer (port, Path.Combine (folder, "uploads"));
			server.Start ();

			ReportBuilder.HandleReport (zip, $"http://127.0.0.1:{port}", CrashReporterResourceManager.UploadPath, true);

			// The upload is saved as upload-1.zip and must match the report byte for byte; reading
			// the report afterwards also shows it was kept.
			Assert.Equal (File.ReadAllBytes (zip), File.ReadAllBytes (Path.Combine (server.Folder, "upload-1.zip")));
		}

		[Fact]
		public void DontSendDeletesTheReport ()
		{
			var zip = MakeReport (("log.txt", "crashed here"));

			// With sending off, port 1 is never contacted, and the report is expected to be
			// deleted.
			ReportBuilder.HandleReport (zip, "http://127.0.0.1:1", CrashReporterResourceManager.UploadPath, false);

			Assert.False (File.Exists (zip));
		}

		[Fact]
		public void RestartChoiceIsSavedAndReadBack ()
		{
			var preferences = new CrashReporterPreferences ();
			Assert.True (preferences.RestartApp);

			preferences.RestartApp = false;
			preferences.SavePreferences ();
			// The preference file is set before a new instance reads the saved choice back.
			UserPreferences.SetPreferenceFile ("crashpreferences");

			Assert.False (new CrashReporterPreferences ().RestartApp);
			// The saved file must be inside the folder given by the environment variable.
			Assert.StartsWith (folder, preferences.GetFilePath ());
		}
	}
}
