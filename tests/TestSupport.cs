using Microsoft.Win32;
using SpikeUI_Main;
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using utils;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SpikeUI_Main.Tests
{
    /// <summary>
    /// The tests' own folders and Mono registry, the stand-ins, and runs of the program.
    /// </summary>
    static class TestSupport
    {
        public static readonly string ProgramFolder = Path.GetDirectoryName(typeof(TestSupport).Assembly.Location) + "/";
        public static readonly string Root = CreateRoot();
        const string AppPathsKey = @"Software\Microsoft\Windows\CurrentVersion\App Paths\Acrobat.exe";

        static string CreateRoot()
        {
            string root = NewFolder(Path.GetTempPath());
            // Set before the first registry use, so HKLM of this process and of the runs it starts is the tests' own.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", root + "registry");
            return root;
        }

        /// <summary>
        /// Letters only: the product's path must hold neither "10" nor "11", which versionInfo tests before "DC".
        /// </summary>
        public static string NewFolder(string parent)
        {
            string folder = parent + "spikeui" + new string(Guid.NewGuid().ToString("N").Where(char.IsLetter).ToArray()) + "/";
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string RegisterProduct()
        {
            string exe = Root + "DC/Acrobat.exe";
            Directory.CreateDirectory(Root + "DC");
            File.Copy(ProgramFolder + "Acrobat.exe", exe, true);
            using (var key = Registry.LocalMachine.CreateSubKey(AppPathsKey))
            {
                key.SetValue("", exe);
            }
            return exe;
        }

        public static void UnregisterProduct()
        {
            // The value, not the key: Mono's registry writes no values into a key that this process deleted.
            using (var key = Registry.LocalMachine.CreateSubKey(AppPathsKey))
            {
                key.DeleteValue("", false);
            }
        }

        public static Process Start(string file, string arguments, string folder = null)
        {
            return Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false, WorkingDirectory = folder ?? ProgramFolder });
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts the log server stand-in, saving into folder; returns its process and upload URL.
        /// </summary>
        public static Process StartLogServer(string folder, out string url)
        {
            int port = FreePort();
            url = "http://127.0.0.1:" + port + "/log";
            var server = Process.Start(new ProcessStartInfo("mono", "logserver.exe " + port + " " + folder)
            { UseShellExecute = false, WorkingDirectory = ProgramFolder, RedirectStandardOutput = true });
            Assert.StartsWith("Listening", server.StandardOutput.ReadLine());
            return server;
        }

        /// <summary>
        /// A listener that answers the first request with 500 Internal Server Error; returns its upload URL.
        /// </summary>
        public static HttpListener StartFailingServer(out string url)
        {
            var listener = new HttpListener();
            string prefix = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(prefix);
            listener.Start();
            Task.Run(() =>
            {
                var context = listener.GetContext();
                context.Request.InputStream.CopyTo(Stream.Null);
                context.Response.StatusCode = 500;
                context.Response.Close();
            });
            url = prefix + "log";
            return listener;
        }

        public static void WaitFor(Func<bool> condition, int seconds = 60)
        {
            for (var watch = Stopwatch.StartNew(); !condition(); Thread.Sleep(200))
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    throw new TimeoutException("Condition not met in " + seconds + " s");
                }
            }
        }

        public static string[] Entries(string zip)
        {
            using (var archive = ZipFile.OpenRead(zip))
            {
                return archive.Entries.Select(e => e.FullName.Replace('\\', '/')).ToArray();
            }
        }

        public static string Read(string zip, string entry)
        {
            using (var archive = ZipFile.OpenRead(zip))
            using (var reader = new StreamReader(archive.Entries.First(e => e.FullName.Replace('\\', '/') == entry).Open()))
            {
                return reader.ReadToEnd();
            }
        }
    }

    /// <summary>
    /// A silent run as a user starts it, in a home and temp folder of its own.
    /// </summary>
    sealed class SilentSandbox
    {
        public readonly string Home, Temp, WorkFolder;

        public SilentSandbox()
        {
            string folder = TestSupport.NewFolder(TestSupport.Root);
            Home = folder + "home/";
            Temp = folder + "tmp/";
            WorkFolder = Temp + "Acrobat_Diagnostics/";
            Directory.CreateDirectory(Home);
            Directory.CreateDirectory(Temp);
        }

        public string Log => File.ReadAllText(WorkFolder + Constants.DebugOutputLogFile);

        public string[] Files(string folder) => Directory.GetFiles(WorkFolder + folder, "*", SearchOption.AllDirectories);

        /// <summary>
        /// Runs against the log server stand-in; returns the one file that it received.
        /// </summary>
        public string RunUploading(string arguments)
        {
            string received = TestSupport.NewFolder(TestSupport.Root);
            using (var server = TestSupport.StartLogServer(received, out string url))
            {
                Run(arguments, url);
                server.Kill();
            }
            return Directory.GetFiles(received).Single();
        }

        public void Run(string arguments, string uploadUrl = null)
        {
            var info = new ProcessStartInfo("mono", "SpikeUI_Main.exe " + arguments) { UseShellExecute = false, WorkingDirectory = TestSupport.ProgramFolder };
            info.EnvironmentVariables["HOME"] = Home;
            info.EnvironmentVariables["TMPDIR"] = Temp;
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables.Remove("UPLOAD_URL");
            if (uploadUrl != null)
            {
                info.EnvironmentVariables["UPLOAD_URL"] = uploadUrl;
            }
            using (var run = Process.Start(info))
            {
                Assert.True(run.WaitForExit(120000), "the silent run did not end");
            }
        }
    }

    /// <summary>
    /// The window as the program's windowed start makes it. All windows share one UI thread: Mono's
    /// Windows Forms posts async continuations to the first UI thread of the process.
    /// </summary>
    sealed class Window : IDisposable
    {
        static readonly Control uiThread = StartUiThread();
        public readonly MainCaller Form;

        static Control StartUiThread()
        {
            Control control = null;
            var thread = new Thread(() =>
            {
                var created = new Control();
                created.CreateControl();
                control = created;
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            TestSupport.WaitFor(() => control != null);
            return control;
        }

        public Window(string commandLine)
        {
            if (Utilityfunctions.tempDirPath == null)
            {
                Logging.LoggerInitialize();
                Utilityfunctions.setTempDir();
            }
            // The windows share one output folder, where Stop keeps a zip that is already there.
            File.Delete(Utilityfunctions.tempOutputDirPath + Utilityfunctions.zipFileName);
            Utilityfunctions.parameterizeArgs(commandLine);
            Form = (MainCaller)uiThread.Invoke((Func<MainCaller>)(() => new MainCaller()));
        }

        public T On<T>(Func<T> read) => (T)Form.Invoke(read);

        public void Click(Button button) => Form.Invoke((Action)button.PerformClick);

        public string LogText => On(() => Form.txtLog.Text);

        public void WaitForLog(string text, int seconds = 120) => TestSupport.WaitFor(() => LogText.Contains(text), seconds);

        /// <summary>
        /// Clicks Start and gives the answers to the message boxes that it shows, in turn.
        /// </summary>
        public void StartDiagnostics(params DialogResult[] answers)
        {
            Click(Form.btStartStop);
            Answer(answers);
            TestSupport.WaitFor(() => Utilityfunctions.monitoringInProgress && On(() => Form.btStartStop.Text) == Constants.LogStopMonitor);
        }

        public void StopDiagnostics(params DialogResult[] answers)
        {
            Click(Form.btStartStop);
            Answer(answers);
            TestSupport.WaitFor(() => !Utilityfunctions.monitoringInProgress && On(() => Form.btStartStop.Enabled), 180);
        }

        static void Answer(DialogResult[] answers)
        {
            foreach (DialogResult answer in answers)
            {
                Form box = null;
                TestSupport.WaitFor(() => (box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !(f is MainCaller) && f.Visible)) != null);
                box.Invoke((Action)(() => box.DialogResult = answer));
                TestSupport.WaitFor(() => !Application.OpenForms.Cast<Form>().Contains(box));
            }
        }

        public void Dispose()
        {
            Form.Invoke((Action)Form.Dispose);
        }
    }
}
