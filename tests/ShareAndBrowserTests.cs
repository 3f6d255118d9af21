/*
 * Drives the MainCaller window through the Window helper: diagnostics start and stop, button
 * clicks, waits for log text and control reads through On. Two tests share the zip, one with a
 * server that saves what it receives and one with a failing server, and check the log and the
 * output link. Two run in browser mode. Utilityfunctions.browser is static, so each of those
 * resets it to false in finally to keep later tests out of browser mode.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using utils;
using Xunit;

namespace SpikeUI_Main.Tests
{
    public class ShareAndBrowserTests
    {
        /// <summary>
        /// Sets a process-wide environment variable, which stays set for every later test in the
        /// same process.
        /// </summary>
        static void UploadTo(string url)
        {
            Environment.SetEnvironmentVariable("UPLOAD_URL", url);
        }

        [Fact]
        public void ShareLogsUploadsTheZipAndTellsTheLogId()
        {
            TestSupport.RegisterProduct();
            string received = TestSupport.NewFolder(TestSupport.Root);
            using (var server = TestSupport.StartLogServer(received, out string url))
            using (var window = new Window(""))
            {
                window.StartDiagnostics();
                window.StopDiagnostics();
                UploadTo(url);
                window.Click(window.Form.btUpload);
                // The upload runs on a pool task, so the test waits until the log id appears
                // before it stops the server and asserts.
                window.WaitForLog(Utilityfunctions.guid);
                server.Kill();

                Assert.Contains(Constants.UploadLogSucess + " " + Utilityfunctions.guid, window.LogText);
                // Single throws unless exactly one file arrived, and that file must carry the
                // zip's own name.
                Assert.Equal(Utilityfunctions.zipFileName, Path.GetFileName(Directory.GetFiles(received).Single()));
                // After the upload completes, the button label is back to Upload, not Stop Upload.
                Assert.Equal(Constants.ButtonUpload, window.On(() => window.Form.btUpload.Text));
            }
        }

        [Fact]
        public void FailedShareOffersTheOutputFolder()
        {
            TestSupport.RegisterProduct();
            using (TestSupport.StartFailingServer(out string url))
            using (var window = new Window(""))
            {
                window.StartDiagnostics();
                window.StopDiagnostics();
                UploadTo(url);
                window.Click(window.Form.btUpload);
                window.WaitForLog(Constants.UploadErrorMsgGeneral);

                Assert.Contains(Constants.UploadErrorMsgGeneral + Constants.SupportEmail, window.LogText);
                Assert.True(window.On(() => window.Form.lnkOutput.Visible));
                Assert.Equal(Constants.UploadErrorMsgGeneralHyperlinkText, window.On(() => window.Form.lnkOutput.Text));
            }
        }

        [Fact]
        public void BrowserIsLaunchedAtTheUrlAndDumpedWhileItRuns()
        {
            TestSupport.RegisterProduct();
            try
            {
                using (var window = new Window("browser"))
                {
                    string registryFile = Utilityfunctions.tempDirPath + "regInfo.reg";
                    // Removing any earlier export means the wait below can only be satisfied by a
                    // file written during this run.
                    File.Delete(registryFile);
                    window.On(() => window.Form.txtUrl.Text = "http://127.0.0.1/sample.pdf");
                    window.StartDiagnostics();
                    window.WaitForLog(Constants.LogReaderLaunched);
                    var browser = Process.GetProcessesByName(Constants.IExplorer).Single();
                    string dump = Utilityfunctions.tempOutputDirPath + browser.Id + ".dmp";
                    // Both the pid-named dump and the registry export are written while the
                    // browser is still running, before Stop.
                    TestSupport.WaitFor(() => File.Exists(dump) && File.Exists(registryFile));
                    // Reading /proc ties this test to Linux; the URL typed into the box must reach
                    // the browser's command line.
                    Assert.Contains("http://127.0.0.1/sample.pdf", File.ReadAllText("/proc/" + browser.Id + "/cmdline"));
                    browser.Kill();
                    window.StopDiagnostics();

                    Assert.Contains("Pid:\t" + browser.Id, File.ReadAllText(dump));
                    string registry = File.ReadAllText(registryFile);
                    Assert.Contains(@"[HKEY_CURRENT_USER\Software\Adobe\Adobe Acrobat\DC\AcroLogging]", registry, StringComparison.OrdinalIgnoreCase);
                    // The export taken during the run shows sustain logging switched on as DWORD
                    // 1.
                    Assert.Contains("\"bSustainAcroLogging\"=dword:00000001", registry);
                }
            }
            finally
            {
                Utilityfunctions.browser = false;
            }
        }

        [Fact]
        public void BrowserWithoutAUrlDoesNotStart()
        {
            try
            {
                using (var window = new Window("browser"))
                {
                    // The URL box still holds its placeholder, which counts as no URL.
                    window.Click(window.Form.btStartStop);

                    Assert.Contains(Constants.LogEnterUrl, window.LogText);
                    Assert.False(Utilityfunctions.monitoringInProgress);
                    Assert.Equal(Constants.ButtonStartMonitor, window.On(() => window.Form.btStartStop.Text));
                }
            }
            finally
            {
                Utilityfunctions.browser = false;
            }
        }
    }
}
