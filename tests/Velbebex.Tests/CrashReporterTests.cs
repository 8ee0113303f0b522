using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using CrashReporter.Common;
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
			Assert.Equal (string.Join (Environment.NewLine,
				"File: info.xml", "Content:", "<report>", "  <a>1</a>", "</report>", "",
				"File: log.txt", "Content:", "crashed here", "",
				"File: dump.bin", "Content:", "Binary", "", ""), report);
		}
	}
}
