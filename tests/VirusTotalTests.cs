/*
 * Checks VirusTotal against expected outputs: Scan should answer the file's SHA-256 as its id, or
 * "NO" for an empty key, and GetResults should answer a report and leave the id on the clipboard.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using WindowsFormsApplication1;
using Xunit;

namespace Security.Tests
{
    public class VirusTotalTests
    {
        private static string WriteFile(string text)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void ScanAnswersTheScanId()
        {
            string file = WriteFile("scan me");
            byte[] hash = SHA256.Create().ComputeHash(File.ReadAllBytes(file));
            // The expected id is the lowercase hex digest with BitConverter's dashes removed.
            Assert.Equal(BitConverter.ToString(hash).Replace("-", "").ToLower(), new VirusTotal("KEY").Scan(file));
        }

        [Fact]
        public void GetResultsAnswersTheReportAndCopiesTheId()
        {
            VirusTotal virusTotal = new VirusTotal("KEY");
            string id = virusTotal.Scan(WriteFile("report me"));
            string report = null;
            string copied = null;
            Thread thread = new Thread(() =>
            {
                report = virusTotal.GetResults(id);
                copied = Clipboard.GetText();
            });
            // Clipboard access needs a single-threaded apartment, so both calls run on their own
            // STA thread, and Join waits for it before asserting.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            // "report me" is written as 9 bytes, so the report should give that size.
            Assert.Contains("\"size\":9", report);
            Assert.Equal(id, copied);
        }

        [Fact]
        public void ScanWithAnEmptyKeyAnswersNo()
        {
            Assert.Equal("NO", new VirusTotal("").Scan(WriteFile("scan me")));
        }
    }
}
