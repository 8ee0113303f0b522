/*
 * Turns a zipped crash report into readable text for display, then either uploads the zip or
 * deletes it. BuildReport lists each entry with its content, pretty-printing XML, decoding text
 * files and marking anything else as binary. HandleReport acts on the send choice and swallows any
 * failure.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;
using Velbebex.WebServices;
using Velbebex.ErrorReporting.Reactive;

namespace CrashReporter.Common
{
    public class ReportBuilder
    {
        public static string BuildReport(string reportZip, CrashReporterResourceManager resMgr, out string errorMsg)
        {
            errorMsg = string.Empty;
            var sb = new StringBuilder();
            try
            {
                // FileShare.ReadWrite lets the zip be opened while another handle still has it
                // open for writing.
                using (var fs = new FileStream(reportZip, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var zf = new ZipFile(fs))
                {
                    foreach (ZipEntry zipEntry in zf)
                    {
                        string text;
                        using (var zipStream = zf.GetInputStream(zipEntry))
                        {
                            // The extension test is case-sensitive, so an entry named LOG.TXT is
                            // shown as Binary.
                            if (Path.GetExtension(zipEntry.Name) == ".xml")
                            {
                                // XDocument.ToString gives indented XML without the declaration.
                                text = XDocument.Load(zipStream).ToString();
                            }
                            else if (Path.GetExtension(zipEntry.Name) == ".txt")
                            {
                                using (var reader = new StreamReader(zipStream, Encoding.Default))
                                {
                                    text = reader.ReadToEnd();
                                }
                            }
                            else
                            {
                                // binary file
                                text = "Binary";
                            }
                        }

                        sb.AppendLine("File: " + zipEntry.Name);
                        sb.AppendLine("Content:");
                        if (string.IsNullOrEmpty(text))
                            sb.AppendLine("File is empty");
                        else
                            sb.AppendLine(text);
                        sb.AppendLine();
                    }
                }
            }
            catch (Exception ex)
            {
                sb.AppendLine(ex.ToString());
                errorMsg = ex.ToString();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Either uploads the file or deletes it; an uploaded file is left on disk, and errors from
        /// either path are swallowed.
        /// </summary>
        public static void HandleReport(string reportFile, string url, string uploadPath, bool send)
        {
            try
            {
                if (send)
                {
                    Send(reportFile, url, uploadPath);
                }
                else
                {
                    if (File.Exists(reportFile))
                    {
                        File.Delete(reportFile);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private static void Send(string file, string url, string uploadPath)
        {
            using (FileStream fs = File.OpenRead(file))
            using (BinaryReader br = new BinaryReader(fs))
            {
                using (var web = new WebClient())
                {
                    web.Headers.Add("user-agent", UserAgentHelper<ReactiveUserAgentHelper>.Instance.UserAgent);

                    fs.Seek(0, SeekOrigin.Begin);
                    // A leading slash makes uploadPath replace any path already on url rather than
                    // append to it.
                    var uploadUri = new Uri(new Uri(url), uploadPath);
                    // The whole file is read into memory and sent as one request body with
                    // UploadData's default POST.
                    web.UploadData(uploadUri, br.ReadBytes((int)fs.Length));
                }
            }
        }
    }
}
