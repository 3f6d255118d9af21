/*
 * Drives one diagnostics run from a WinForms window. A click on the start/stop button runs
 * StartDiagnostics as a thread-pool task. It turns on whichever product logs were off, starts the
 * capture tools and, in browser mode, a browser, then sets Utilityfunctions.monitoringInProgress
 * so the next click means Stop. StopDiagnostics, also on the pool, stops the tools and copies the
 * logs. It then turns off again only the logs that StartDiagnostics found off, writes the zip at
 * ZipPath and resets the buttons. The ...WasOff flags and procMon carry state from start to stop,
 * and the upload button sends that zip or cancels a running upload.
 */
using AcroMon;
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using upload;
using utils;

namespace SpikeUI_Main
{
    /// <summary>
    /// The window: starts and stops the diagnostics and shares the zip. The collection runs on a
    /// worker thread and reaches the window only through the Utilityfunctions wrappers.
    /// </summary>
    public class MainCaller : Form
    {
        /// <summary>
        /// Each construction overwrites this with the newest window; the constructor sets it before
        /// anything else.
        /// </summary>
        public static MainCaller mainCaller;

        /// <summary>
        /// Every control sits at a fixed pixel rectangle inside the 520 by 410 client area set in
        /// the constructor; the tests in this document read and set these controls through
        /// window.Form.
        /// </summary>
        internal readonly TextBox txtLog = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Bounds = new Rectangle(10, 10, 500, 220) };
        internal readonly TextBox txtEmail = new TextBox { Bounds = new Rectangle(90, 240, 420, 20) };
        internal readonly TextBox txtFeedback = new TextBox { Multiline = true, Bounds = new Rectangle(90, 270, 420, 60) };
        /// <summary>
        /// The box starts with the Constants.EnterUrl text, and btStartStop_Click treats that exact
        /// text the same as blank text: no URL given.
        /// </summary>
        internal readonly TextBox txtUrl = new TextBox { Text = Constants.EnterUrl, Bounds = new Rectangle(90, 340, 420, 20) };
        internal readonly Button btStartStop = new Button { Text = Constants.ButtonStartMonitor, Bounds = new Rectangle(10, 370, 160, 30) };
        /// <summary>
        /// Starts disabled; only bt_StartStop_Reset enables it, and only when a zip file exists at
        /// ZipPath at that moment.
        /// </summary>
        internal readonly Button btUpload = new Button { Text = Constants.ButtonUpload, Enabled = false, Bounds = new Rectangle(180, 370, 160, 30) };
        /// <summary>
        /// Hidden until an upload fails for a reason other than cancelling; a click opens the
        /// output directory.
        /// </summary>
        internal readonly LinkLabel lnkOutput = new LinkLabel { Text = Constants.UploadErrorMsgGeneralHyperlinkText, Visible = false, Bounds = new Rectangle(350, 375, 160, 20) };

        private DiagnosticToolExec.ProcMon procMon;
        /// <summary>
        /// The three log flags record, at start, which logs were off so that StopDiagnostics turns
        /// off only those; uploading is read and written in btUpload_Click, whose code after the
        /// await resumes on the UI thread.
        /// </summary>
        private bool acroLogWasOff, sustainAcroLogWasOff, pdfMakerLogWasOff, uploading;

        /// <summary>
        /// Plain string concatenation with no separator added, so the zip lands directly in
        /// tempOutputDirPath only if that path ends with a separator; it is re-read on every use.
        /// </summary>
        private static string ZipPath => Utilityfunctions.tempOutputDirPath + Utilityfunctions.zipFileName;

        public MainCaller()
        {
            mainCaller = this;
            Text = Constants.AcroMonFolder;
            ClientSize = new Size(520, 410);
            // Read once, at construction, so changing Utilityfunctions.browser later does not show
            // or hide the URL box.
            txtUrl.Visible = Utilityfunctions.browser;
            Controls.AddRange(new Control[] { txtLog, new Label { Text = "Email", Bounds = new Rectangle(10, 240, 80, 20) }, txtEmail,
                new Label { Text = "Feedback", Bounds = new Rectangle(10, 270, 80, 20) }, txtFeedback, txtUrl, btStartStop, btUpload, lnkOutput });
            btStartStop.Click += btStartStop_Click;
            btUpload.Click += btUpload_Click;
            lnkOutput.LinkClicked += (sender, e) => Utilityfunctions.OpenOutputDirectory();
            // Closing the window runs Utilityfunctions.cleanUp and then ends the application's
            // message loop.
            FormClosed += (sender, e) =>
            {
                Utilityfunctions.cleanUp();
                Application.Exit();
            };
            // The window shows itself as soon as it is built, so a caller does not need to show
            // it.
            Show();
        }

        /// <summary>
        /// Appends whatever Utilityfunctions.log_textbox holds at the time of the call, so that
        /// field must be set first; it touches the TextBox directly and so belongs on the UI
        /// thread.
        /// </summary>
        public void txt_log_exposed()
        {
            txtLog.AppendText(Utilityfunctions.log_textbox + Environment.NewLine);
        }

        /// <summary>
        /// Called once a start has finished: the same button now reads as Stop and accepts clicks
        /// again.
        /// </summary>
        public void bt_expose_start_stop_button()
        {
            btStartStop.Text = Constants.LogStopMonitor;
            btStartStop.Enabled = true;
        }

        /// <summary>
        /// Called after a stop or an abandoned start; if zipping left no file at ZipPath, for
        /// example after a failed CreateZIP, the upload button stays disabled.
        /// </summary>
        public void bt_StartStop_Reset()
        {
            btStartStop.Text = Constants.ButtonStartMonitor;
            btStartStop.Enabled = true;
            btUpload.Enabled = File.Exists(ZipPath);
        }

        /// <summary>
        /// One button serves both actions, chosen by monitoringInProgress, which StartDiagnostics
        /// sets only at its very end and StopDiagnostics clears at its end.
        /// </summary>
        private void btStartStop_Click(object sender, EventArgs e)
        {
            if (Utilityfunctions.monitoringInProgress)
            {
                // While the email box fails IsValidEmailAddress, Stop is refused, and monitoring
                // keeps running with the button still enabled.
                if (!Utilityfunctions.IsValidEmailAddress(txtEmail.Text))
                {
                    Utilityfunctions.log_textbox_exposewrap("Please enter a valid email address");
                    return;
                }
                // The texts are copied on the UI thread before Task.Run, so the worker never reads
                // WinForms controls from another thread.
                string email = txtEmail.Text, feedback = txtFeedback.Text;
                // Disabled until the worker re-enables it through a wrapper, so a second click
                // cannot start a parallel stop or start.
                btStartStop.Enabled = false;
                Task.Run(() => StopDiagnostics(email, feedback));
            }
            else
            {
                // In browser mode, a blank box or the untouched placeholder refuses the start; the
                // button stays enabled and monitoringInProgress stays false.
                if (Utilityfunctions.browser && (txtUrl.Text.Trim().Length == 0 || txtUrl.Text == Constants.EnterUrl))
                {
                    Utilityfunctions.log_textbox_exposewrap(Constants.LogEnterUrl);
                    return;
                }
                Utilityfunctions.browser_url = txtUrl.Text;
                btStartStop.Enabled = false;
                Task.Run(StartDiagnostics);
            }
        }

        private void StartDiagnostics()
        {
            Utilityfunctions.log_textbox_exposewrap(Constants.LogInitialize);
            AcrobatVersionInfo.Init();
            // When neither Acrobat nor Reader is detected, the user is asked; No resets the button
            // and returns before any log setting is changed, while Yes carries on.
            if (!Utilityfunctions.acrobatStatus && !Utilityfunctions.readerStatus
                && MessageBox.Show(Constants.QuestionUndetectedFlavour, Constants.Question, MessageBoxButtons.YesNo) == DialogResult.No)
            {
                Utilityfunctions.log_textbox_exposewrap(Constants.LogProductNotInstalled);
                Utilityfunctions.bt_StartStop_Reset_exposewrap();
                return;
            }
            // The restart message only informs; the run continues whatever the user does with the
            // box.
            if (Utilityfunctions.IsAcrobatRestartRequired())
            {
                MessageBox.Show(Constants.AcrobatRestartMessage, Constants.AcrobatRestartTitle);
            }

            // The logging that is already on stays on after Stop.
            acroLogWasOff = !AcroLog.isAcrologEnabled();
            if (acroLogWasOff)
            {
                AcroLog.EnableAcroLog();
            }
            sustainAcroLogWasOff = !AcroLog.isSustainAcrologEnabled();
            if (sustainAcroLogWasOff)
            {
                AcroLog.EnableSustainAcroLog();
            }
            pdfMakerLogWasOff = !PDFMakerLogs.isEnabled();
            if (pdfMakerLogWasOff)
            {
                PDFMakerLogs.EnableLog();
            }
            Utilityfunctions.log_textbox_exposewrap(Constants.LogBroker);
            Utilityfunctions.brokerLogEnable();
            Utilityfunctions.printConfigurations();

            // Built on every run, not only when Procmon is chosen, because the Fiddler download
            // and run below use it unconditionally; StopDiagnostics uses it only when
            // Utilityfunctions.procmon is set.
            procMon = new DiagnosticToolExec.ProcMon();
            if (Utilityfunctions.procmon)
            {
                Utilityfunctions.log_textbox_exposewrap(Constants.LogDownLoadingProcMon);
                if (procMon.ProcmonDownloadifNotPresent())
                {
                    procMon.ProcmonRun();
                }
            }
            // The out flag tells FiddlerRun whether this call just downloaded Fiddler.
            if (procMon.FiddlerDownload(out bool freshDLFiddler))
            {
                procMon.FiddlerRun(freshDLFiddler);
            }
            if (Utilityfunctions.browser)
            {
                Utilityfunctions.log_textbox_exposewrap(Constants.LogLaunchReader);
                // acroRun returns the process id of the launched browser, which the dump thread
                // below watches.
                int pid = new DiagnosticToolExec.Acrobat().acroRun(Constants.IExplorerFile);
                Utilityfunctions.log_textbox_exposewrap(Constants.LogReaderLaunched);
                // dumpMonitor first checks the process's name, which a process only just started may not carry
                // yet (Mono returns from Process.Start before the new program runs).
                Thread.Sleep(500);
                // IsBackground lets the application exit while dumpWhile is still running; the pid
                // goes in as the thread's start argument.
                new Thread(new DiagnosticToolExec.ProcInfo().dumpWhile) { IsBackground = true, Name = Constants.ReaderThread }.Start(pid);
            }

            Utilityfunctions.log_textbox_exposewrap(Constants.LogStopMonButton);
            // The flag is set before the Stop label appears, so the first click on the re-enabled
            // button takes the stop branch.
            Utilityfunctions.monitoringInProgress = true;
            Utilityfunctions.expose_startstop_in_worker();
        }

        private void StopDiagnostics(string email, string feedback)
        {
            if (Utilityfunctions.procmon)
            {
                Utilityfunctions.log_textbox_exposewrap(Constants.LogExitProcmon);
                // A graceful stop is tried first and a forced kill only when it reports failure;
                // the log files are copied only after the process is gone.
                if (!procMon.ProcmonKill())
                {
                    procMon.ProcmonForceKill();
                }
                procMon.CopyLogFiles();
            }
            // Dumps are taken at stop time, when either the mini or the full dump option is set.
            if (Utilityfunctions.procdumpmini || Utilityfunctions.procdumpFull)
            {
                Utilityfunctions.log_textbox_exposewrap(Constants.CreateProcdump);
                var procDump = new DiagnosticToolExec.ProcDump();
                if (procDump.ProcdumpDownloadifNotPresent())
                {
                    procDump.ProcdumpRun();
                }
            }
            // All logs are copied while the logging is still on; the disabling below comes after.
            AcroLog.CopyAcroLog();
            PDFMakerLogs.CopyPDFMakerLog();
            IPMLogs.CopyIPMLogs();
            new LicensingInfo();
            Utilityfunctions.brokerLogCopy();

            if (acroLogWasOff)
            {
                AcroLog.DisableAcroLog();
            }
            if (sustainAcroLogWasOff)
            {
                AcroLog.DisableSustainAcroLog();
            }
            if (pdfMakerLogWasOff)
            {
                PDFMakerLogs.DisablePDFMakerLogs();
            }
            // Unlike the three logs above, broker logging is disabled on every stop, whether or
            // not it was on before the start.
            Utilityfunctions.brokerLogDisable();
            Utilityfunctions.log_textbox_exposewrap(Constants.DisableBroker);

            Utilityfunctions.SaveDetailedInfo();
            // The user-detail file is written only when at least one of the two boxes holds text.
            if (email.Length > 0 || feedback.Length > 0)
            {
                Utilityfunctions.CreateFile(Utilityfunctions.tempOutputDirPath + Constants.UserInfoLogFile, Utilityfunctions.CreateUserDetailContent(email, feedback));
            }
            Utilityfunctions.log_textbox_exposewrap(Constants.CreatingZip);
            // .Result blocks this pool thread until the zip task completes, which keeps the UI
            // thread free; the zip counts as made when the returned string is not empty.
            bool zipped = Utilityfunctions.CreateZIP(ZipPath).Result.Length > 0;
            Utilityfunctions.log_textbox_exposewrap(zipped ? Constants.CreatingZipdone : Constants.CreatingZipFailed);
            Utilityfunctions.log_textbox_exposewrap(Constants.FinalCommentLoggingComplete);
            // Cleared before the reset, so the re-enabled button means Start again.
            Utilityfunctions.monitoringInProgress = false;
            Utilityfunctions.bt_StartStop_Reset_exposewrap();
        }

        private async void btUpload_Click(object sender, EventArgs e)
        {
            // A click during an upload only requests cancellation; the running handler reports the
            // outcome when the upload task returns.
            if (uploading)
            {
                UploadCall.cts?.Cancel();
                return;
            }
            string zip = ZipPath;
            // A zip over the size limit is rejected before any state or button changes.
            if (Utilityfunctions.CheckFileSizeExceedsMaxUpload(zip))
            {
                Utilityfunctions.log_textbox_exposewrap(Constants.UploadErrorMsg413);
                return;
            }
            // Set before the await, so a click during the upload lands in the cancel branch above.
            uploading = true;
            btUpload.Text = Constants.ButtonStopUpload;
            lnkOutput.Visible = false;
            Utilityfunctions.log_textbox_exposewrap(Constants.Uploading);
            bool shared = await Task.Run(() => UploadCall.CallApiWithFile(zip));
            uploading = false;
            btUpload.Text = Constants.ButtonUpload;
            // The outcome decides the message: success shows the log id from
            // Utilityfunctions.guid, a requested cancellation shows the cancel text, and any other
            // failure adds the support address and shows the output link.
            if (shared)
            {
                Utilityfunctions.log_textbox_exposewrap(Constants.UploadLogSucess + " " + Utilityfunctions.guid);
            }
            else if (UploadCall.cts.IsCancellationRequested)
            {
                Utilityfunctions.log_textbox_exposewrap(Constants.UploadErrorUserCancelled);
            }
            else
            {
                Utilityfunctions.log_textbox_exposewrap(Constants.UploadErrorMsgGeneral + Constants.SupportEmail);
                lnkOutput.Visible = true;
            }
        }
    }
}
