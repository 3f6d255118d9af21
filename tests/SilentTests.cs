/*
 * Runs the program in silent mode inside a SilentSandbox with command-line switches. The tests
 * then check the zip's name and entries, the DetailedInfo.json content, the debug log text and the
 * files left in the sandbox folders. RunUploading returns the path of the zip whose entries the
 * tests read. Run takes an optional server URL, which one test points at a failing server.
 */
using System.IO;
using System.Linq;
using utils;
using Xunit;

namespace SpikeUI_Main.Tests
{
    public class SilentTests
    {
        [Fact]
        public void CollectsZipsUploadsAndRemovesTheZip()
        {
            TestSupport.RegisterProduct();
            var sandbox = new SilentSandbox();
            string acroLog = sandbox.Home + "Appdata/LocalLow/Adobe/Acrobat/DC/Acrobat/AcroLog/";
            Directory.CreateDirectory(acroLog);
            File.WriteAllText(acroLog + "acrolog.txt", "product log");
            // The .exe file is placed to show that only allowed extensions are collected: the zip
            // holds just acrolog.txt and DetailedInfo.json.
            File.WriteAllText(acroLog + "skipped.exe", "not an allowed extension");
            // The track and product switches differ from the registered Acrobat DC, so the log
            // reports both mismatches while DetailedInfo.json keeps the detected values.
            string zip = sandbox.RunUploading("/silent /component=cef /upload /track=11.0 /product=Reader");

            // The zip name is acroWinLog_, then a 36-character GUID of hex digits and dashes, then
            // an underscore and the component.
            Assert.Matches("acroWinLog_[0-9a-f-]{36}_cef\\.zip$", zip);
            Assert.Equal(new[] { "AcroLog/acrolog.txt", "DetailedInfo.json" }, TestSupport.Entries(zip).OrderBy(e => e));
            string detailedInfo = TestSupport.Read(zip, "DetailedInfo.json");
            Assert.Contains("\"acrobat_product\": \"Acrobat\"", detailedInfo);
            Assert.Contains("\"acrobat_version\": \"DC\"", detailedInfo);
            Assert.Contains("Mismatch in version param in command line. passed: 11.0", sandbox.Log);
            Assert.Contains("Mismatch in product param in command line. passed: Reader expected: Acrobat", sandbox.Log);
            // After a successful upload, Output holds only the Task folder, so the zip has been
            // removed.
            Assert.Equal(new[] { sandbox.WorkFolder + "Output/" + Constants.TaskFolder }, Directory.GetDirectories(sandbox.WorkFolder + "Output"));
        }

        [Fact]
        public void FailedUploadKeepsTheZipAndSaysWhy()
        {
            var sandbox = new SilentSandbox();
            using (TestSupport.StartFailingServer(out string url))
            {
                sandbox.Run("/silent /component=pnt /upload", url);
            }

            // A failed upload leaves exactly one zip, named after the pnt component, and the log
            // gives the HTTP status.
            Assert.Single(sandbox.Files("Output"), f => f.EndsWith("_pnt.zip"));
            Assert.Contains("Failed to upload with status code: InternalServerError", sandbox.Log);
            Assert.Contains("Uploading failed", sandbox.Log);
        }

        [Fact]
        public void HangRunWithoutUploadStopsBeforeAnyZip()
        {
            var sandbox = new SilentSandbox();
            // A hang run without /upload writes no zip anywhere in the sandbox.
            sandbox.Run("/silent /component=hng");

            Assert.Contains("Param not found to upload logs for hng workflow", sandbox.Log);
            Assert.DoesNotContain(sandbox.Files(""), f => f.EndsWith(".zip"));
        }

        [Fact]
        public void MinidumpTaskIsShippedByTheNextHangRun()
        {
            var sandbox = new SilentSandbox();
            string stale = sandbox.WorkFolder + "Output/Task/stale.dmp";
            Directory.CreateDirectory(Path.GetDirectoryName(stale));
            // An earlier dump is planted first; afterwards only the new pid-named dump remains, so
            // the minidump task clears old files from the Task folder.
            File.WriteAllText(stale, "an earlier dump");
            using (var process = TestSupport.Start(TestSupport.ProgramFolder + "Acrobat.exe", ""))
            {
                sandbox.Run("/silent /task_minidump=" + process.Id);
                process.Kill();

                string dump = sandbox.WorkFolder + "Output/Task/" + process.Id + ".dmp";
                Assert.Equal(new[] { dump }, sandbox.Files("Output/Task"));
                Assert.Contains("Pid:\t" + process.Id, File.ReadAllText(dump));
                Assert.Contains("Acrobat.exe", File.ReadAllText(dump));

                // The next hang run with /upload ships the dump inside the zip as Dumps/pid.dmp.
                string zip = sandbox.RunUploading("/silent /component=hng /upload");
                Assert.EndsWith("_hng.zip", zip);
                Assert.Contains("Dumps/" + process.Id + ".dmp", TestSupport.Entries(zip));
            }
        }

        [Fact]
        public void MinidumpTaskWithoutANumericPidWritesNothing()
        {
            var sandbox = new SilentSandbox();
            // Without =pid the task logs an error and leaves the Task folder empty.
            sandbox.Run("/silent /task_minidump");

            Assert.Contains("Error pid not found or invald", sandbox.Log);
            Assert.Empty(sandbox.Files("Output/Task"));
        }
    }
}
