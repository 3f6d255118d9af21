/*
 * Drives the main window end to end through Window, with every test registering the product first
 * and most enabling tools on the command line. The full run checks three things: Start raises the
 * logging registry values; Stop packs tool logs, a process dump, gathered log files and user
 * details into one zip; and values that were absent beforehand are deleted again while a user's
 * own value is kept. Other tests cover installing the network capture tool, declining tool
 * downloads, a zip that cannot be written and an email that blocks Stop. Utilityfunctions statics
 * are shared between windows, so tests reset what they change.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using utils;
using Xunit;

namespace SpikeUI_Main.Tests
{
    public class WindowTests
    {
        const string AcroLogKey = @"SOFTWARE\Adobe\Adobe Acrobat\DC\AcroLogging";
        const string PDFMakerKey = @"SOFTWARE\Adobe\Acrobat\PDFMaker\DC\Global\Settings";
        const string BrokerKey = @"Software\Adobe\Adobe Acrobat\DC\Privileged";
        static readonly string LocalLow = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "/Appdata/LocalLow/Adobe/Acrobat/DC/";

        /// <summary>
        /// Read on each use from the Utilityfunctions statics that Window's constructor sets up, so
        /// it always names the current output zip.
        /// </summary>
        static string Zip => Utilityfunctions.tempOutputDirPath + Utilityfunctions.zipFileName;

        /// <summary>
        /// Yields null when either the key or the value is missing, which the checks after the
        /// window closes rely on.
        /// </summary>
        static object Value(string key, string name) => Registry.CurrentUser.OpenSubKey(key)?.GetValue(name);

        [Fact]
        public void StartAndStopCollectToolsLogsAndDumpsAndRestoreTheLogging()
        {
            string productExe = TestSupport.RegisterProduct();
            Directory.CreateDirectory(LocalLow + "Acrobat/AcroLog");
            File.WriteAllText(LocalLow + "Acrobat/AcroLog/window.txt", "product log");
            File.WriteAllText(LocalLow + "ReaderMessages", "ipm");
            File.WriteAllText(Path.GetTempPath() + "PDFMWord.log", "pdfmaker");
            // CreateSubKey makes sure the key exists; passing false to DeleteValue avoids an
            // exception when the value is already absent, so all three values start out missing.
            Registry.CurrentUser.CreateSubKey(AcroLogKey).DeleteValue("uEnableAcroLogging", false);
            Registry.CurrentUser.CreateSubKey(AcroLogKey).DeleteValue("bSustainAcroLogging", false);
            Registry.CurrentUser.CreateSubKey(PDFMakerKey).DeleteValue("PDFMLogLevel", false);
            // A user value that the program must leave as it found it.
            Registry.CurrentUser.CreateSubKey(BrokerKey).SetValue("tBrokerLogfilePath", "user broker path");
            using (var window = new Window("procmon procdump"))
            using (var product = new Process())
            {
                // The monitor tool is put in the program's system folder, as every test that
                // enables it does.
                File.Copy(TestSupport.ProgramFolder + "procmon.exe", Utilityfunctions.tempSystemDirPath + "procmon.exe", true);
                window.StartDiagnostics();
                // While monitoring runs, the logging level is 15 and the maker log level is 3.
                Assert.Equal(15, Value(AcroLogKey, "uEnableAcroLogging"));
                Assert.Equal(3, Value(PDFMakerKey, "PDFMLogLevel"));
                // Started only after monitoring begins, so the captured log must show its start
                // with this Id and the dump file name must carry the same Id.
                product.StartInfo.FileName = productExe;
                product.Start();
                // On runs the setter on the UI thread; these fields end up in the user info file
                // inside the zip.
                window.On(() => window.Form.txtEmail.Text = "user@example.com");
                window.On(() => window.Form.txtFeedback.Text = "It hangs");
                // Waits, for up to 180 s, until monitoring is off and the button is enabled again;
                // the product is killed only afterwards, so it is still running when the dump is
                // taken.
                window.StopDiagnostics();
                product.Kill();

                string[] entries = TestSupport.Entries(Zip);
                Assert.Contains("Process Start " + product.Id + " Acrobat.exe", TestSupport.Read(Zip, "ProcMonLog.pml"));
                Assert.Contains(entries, e => e.StartsWith("Acrobat.exe_" + product.Id + "_") && e.EndsWith(".dmp"));
                Assert.Contains("AcroLog/window.txt", entries);
                Assert.Contains("PDFMakerLogs/PDFMWord.log", entries);
                Assert.Contains("IPMLogs/ReaderMessages.lic", entries);
                Assert.Contains("\"acrobat_version\": \"DC\"", TestSupport.Read(Zip, "DetailedInfo.json"));
                Assert.Contains("Email: user@example.com", TestSupport.Read(Zip, Constants.UserInfoLogFile));
                Assert.Contains(Constants.CreatingZipdone, window.LogText);
                Assert.Contains(Constants.FinalCommentLoggingComplete, File.ReadAllText(Logging.logFilePath));
                Assert.True(window.On(() => window.Form.btUpload.Enabled));
            }
            // Checked after Dispose: the values that were absent before Start are deleted rather
            // than left at 15 and 3, and the broker path keeps the user's value.
            Assert.Null(Value(AcroLogKey, "uEnableAcroLogging"));
            Assert.Null(Value(AcroLogKey, "bSustainAcroLogging"));
            Assert.Null(Value(PDFMakerKey, "PDFMLogLevel"));
            Assert.Equal("user broker path", Value(BrokerKey, "tBrokerLogfilePath"));
            Registry.CurrentUser.OpenSubKey(BrokerKey, true).DeleteValue("tBrokerLogfilePath");
            Directory.Delete(LocalLow, true);
            File.Delete(Path.GetTempPath() + "PDFMWord.log");
        }

        /// <summary>
        /// Reads the Linux process command line, whose arguments are separated by NUL characters,
        /// so a Contains check on one path still works.
        /// </summary>
        static string CommandLine(Process process)
        {
            try
            {
                return File.ReadAllText("/proc/" + process.Id + "/cmdline");
            }
            catch (IOException)
            {
                // Also covers a process that ends between the listing and the read.
                return ""; // the process has ended
            }
        }

        [Fact]
        public void NetworkCaptureRunsFiddlerCapOnceInstalledAndProcmonStillStops()
        {
            TestSupport.RegisterProduct();
            try
            {
                using (var window = new Window("procmon network"))
                {
                    string system = Utilityfunctions.tempSystemDirPath;
                    File.Copy(TestSupport.ProgramFolder + "procmon.exe", system + "procmon.exe", true);
                    // Removing any earlier install makes the install run again during this test.
                    if (Directory.Exists(system + "FiddlerCap"))
                    {
                        Directory.Delete(system + "FiddlerCap", true);
                    }
                    // A first install that takes longer than FiddlerRun's wait for the installer's child.
                    File.WriteAllText(system + "FiddlerCapSetup.exe", "#!/bin/sh\nsleep 8\nexec mono " + TestSupport.ProgramFolder + "FiddlerCapSetup.exe \"$@\"\n");
                    // The script needs the execute bit so that it can be started as a program.
                    TestSupport.Start("chmod", "+x " + system + "FiddlerCapSetup.exe").WaitForExit();
                    // Yes answers the single message box that Start shows for the network tool.
                    window.StartDiagnostics(DialogResult.Yes);
                    // Single throws unless exactly one process runs the installed capture program,
                    // so this proves it started once; it is killed before Stop, and only the
                    // monitor log is then required in the zip.
                    Process.GetProcesses().Single(p => CommandLine(p).Contains(system + "FiddlerCap/FiddlerCap.exe")).Kill();
                    window.StopDiagnostics();

                    Assert.Contains("ProcMonLog.pml", TestSupport.Entries(Zip));
                }
            }
            finally
            {
                File.Delete(Utilityfunctions.tempSystemDirPath + "FiddlerCapSetup.exe");
                // The fiddler flag is static and outlives the window, so it is set back for later
                // tests.
                Utilityfunctions.fiddler = false;
            }
        }

        [Fact]
        public void DecliningADownloadTurnsOffThatToolOnly()
        {
            TestSupport.RegisterProduct();
            // Each tool is removed from the system folder and moved aside from the program folder,
            // so neither can be found locally.
            string[] tools = { "FiddlerCapSetup.exe", "procdump.exe" };
            try
            {
                using (var window = new Window("procmon procdump network"))
                {
                    File.Copy(TestSupport.ProgramFolder + "procmon.exe", Utilityfunctions.tempSystemDirPath + "procmon.exe", true);
                    foreach (string tool in tools)
                    {
                        File.Delete(Utilityfunctions.tempSystemDirPath + tool);
                        File.Move(TestSupport.ProgramFolder + tool, TestSupport.ProgramFolder + tool + ".aside");
                    }
                    // No declines the download offered at Start and again the box shown at Stop;
                    // the monitor tool stays on while only the dump tool is switched off.
                    window.StartDiagnostics(DialogResult.No);
                    window.StopDiagnostics(DialogResult.No);

                    Assert.Contains("ProcMonLog.pml", TestSupport.Entries(Zip));
                    Assert.True(Utilityfunctions.procmon);
                    Assert.False(Utilityfunctions.procdumpmini);
                }
            }
            finally
            {
                // Restores only the tools that were actually moved, so a failure partway through
                // the moves still leaves the program folder whole.
                foreach (string tool in tools.Where(t => File.Exists(TestSupport.ProgramFolder + t + ".aside")))
                {
                    File.Move(TestSupport.ProgramFolder + tool + ".aside", TestSupport.ProgramFolder + tool);
                }
                Utilityfunctions.fiddler = false;
            }
        }

        [Fact]
        public void StopTellsWhenTheZipCannotBeWritten()
        {
            TestSupport.RegisterProduct();
            using (var window = new Window(""))
            {
                // A folder in the zip's place, holding one of the zip's name, which Mono's File.Copy would write into.
                Directory.CreateDirectory(Zip + "/" + Utilityfunctions.zipFileName);
                try
                {
                    window.StartDiagnostics();
                    window.StopDiagnostics();

                    // The failure is reported in the window's log text, and Stop still ends
                    // normally.
                    Assert.Contains(Constants.CreatingZipFailed, window.LogText);
                }
                finally
                {
                    // Deletes the blocking folder recursively, including the inner folder, so
                    // later windows can write the zip.
                    Directory.Delete(Zip, true);
                }
            }
        }

        [Fact]
        public void InvalidEmailDoesNotStopYet()
        {
            TestSupport.RegisterProduct();
            using (var window = new Window(""))
            {
                window.StartDiagnostics();
                window.On(() => window.Form.txtEmail.Text = "not an address");
                // A direct click, because StopDiagnostics would wait for monitoring to end, which
                // the invalid address must prevent.
                window.Click(window.Form.btStartStop);

                Assert.Contains("Please enter a valid email address", window.LogText);
                Assert.True(Utilityfunctions.monitoringInProgress);
                Assert.Equal(Constants.LogStopMonitor, window.On(() => window.Form.btStartStop.Text));
                // An empty email is accepted, so clearing the field lets Stop finish and end the
                // test cleanly.
                window.On(() => window.Form.txtEmail.Text = "");
                window.StopDiagnostics();
            }
        }
    }
}
