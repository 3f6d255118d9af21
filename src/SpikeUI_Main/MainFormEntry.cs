/*
 * Entry point that parses the command line, allows one running instance per mode through a named
 * mutex, and then starts either the interactive UI or a silent background run. ParseArguments
 * fills Parameters and the Utilityfunctions flags before anything else reads them. In silent mode
 * SetworkFlow then sets callingComponent, which chooses the mutex name. A launch that finds its
 * mutex already taken brings the other instance's window forward and exits. Silent runs do all
 * their work inside the SilentApp constructor, under a five-minute timer that forces the process
 * to exit.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Timers;
using AcroMon;

namespace SpikeUI_Main
{
    static class MainFormEntry
    {
        /// <summary>
        /// Owned from startup until Main ends; the name chosen in Main decides which launches count
        /// as duplicates of each other.
        /// </summary>
        private static Mutex mutex;
        private static System.Timers.Timer _timer;
        /// <summary>
        /// Milliseconds: 5 * 60 * 1000 = 300000, so a silent run gets five minutes in total.
        /// </summary>
        public const double silentMaxLiveTime = 5 * 60 * 1000;
        /// <summary>
        /// Win32 ShowWindow command that restores a minimized window to its normal size and
        /// position.
        /// </summary>
        private const int SW_RESTORE = 9;

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        // Store parameters in a dictionary for easy access
        public static Dictionary<string, string> Parameters { get; private set; }


        [STAThread]
        static void Main(string[] args)
        {
            // Parse arguments immediately
            Parameters = ParseArguments(args);

            // Set by the Mutex constructor: true only when this process created the named mutex,
            // false when another process already holds it.
            bool mutexAcquired;
            foreach (var arg in args)
            {
                Console.WriteLine("Received argument: " + arg);
            }
            // Interactive runs share one mutex, while silent runs get one per component, so silent
            // hng, pnt and cef runs can coexist with each other and with the UI.
            if (!utils.Utilityfunctions.isSilentApp)
            {
                mutex = new Mutex(true, "SpikeUI_Main", out mutexAcquired);
            }
            else
            {
                // Must run before the branch below because it fills callingComponent from
                // /component; any component other than hng or pnt ends up on Cef_Main.
                SetworkFlow();
                if (utils.Utilityfunctions.callingComponent == "hng")
                {
                    mutex = new Mutex(true, "Hang_Main", out mutexAcquired);
                }else if(utils.Utilityfunctions.callingComponent == "pnt")
                {
                    mutex = new Mutex(true, "Print_Main", out mutexAcquired);
                }
                else
                {
                    mutex = new Mutex(true, "Cef_Main", out mutexAcquired);
                }
            }


            if (!mutexAcquired)
            {
                BringRunningInstanceToFront();
                return; // Exit the current instance
            }

            // Normal application startup
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Logging starts only here, so ParseArguments and SetworkFlow, which run earlier, can
            // only report through the console.
            utils.Logging.LoggerInitialize();
            utils.Utilityfunctions.setTempDir();
            
            if (utils.Utilityfunctions.isSilentApp)
            {
                utils.Logging.logInfo("Started Logging. App:Silent...");
                string receivedArgs= "";
                foreach (var arg in args)
                {
                    // Arguments are joined with no separator, so /silent and /component=hng are
                    // logged as /silent/component=hng.
                    receivedArgs +=(arg);
                }
                utils.Logging.logInfo("Received argument: " + receivedArgs);
                // Blocks until the SilentApp constructor has finished its whole workflow; the
                // timer started first can end the process sooner.
                RunBackgroundProcess(args);
            }else
            {
                // The interactive path rebuilds the raw command line as one space-joined string
                // rather than reading Parameters.
                utils.Utilityfunctions.parameterizeArgs(string.Join(" ", args));
                new MainCaller();
                // Runs a message loop with no main form; it returns only once the application is
                // told to exit, and the mutex is released after that.
                Application.Run();
            }                   

            // The release happens on the Main thread, the same thread that took ownership when it
            // created the mutex, which Mutex.ReleaseMutex requires.
            mutex.ReleaseMutex();
        }

        private static void RunBackgroundProcess(string[] args)
        {            
            _timer = new System.Timers.Timer(silentMaxLiveTime);
            _timer.Elapsed += OnTimedEvent;
            _timer.Start();

            new SilentApp();
            
        }

        /// <summary>
        /// Runs on a thread-pool thread when the five minutes are up, whatever the silent workflow
        /// is doing at that moment. Logging is shut down before Environment.Exit ends the process
        /// with exit code 0.
        /// </summary>
        private static void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            _timer.Stop();
            utils.Logging.logError("Closing app as max timeout reached");
            utils.Logging.shutDown();
            Environment.Exit(0);
        }

        /// <summary>
        /// Maps the /component value, compared case-insensitively, to the lower-case names cef, pnt
        /// or hng. Any other value leaves callingComponent as it was. It reads Parameters, so
        /// ParseArguments must already have run.
        /// </summary>
        public static void SetworkFlow()
        {
            try
            {
                if (Parameters.ContainsKey("/component"))
                {
                    string workflow = "";
                    Parameters.TryGetValue("/component", out workflow);
                    if (workflow.Equals("cef", StringComparison.InvariantCultureIgnoreCase))
                    {
                        utils.Utilityfunctions.callingComponent = "cef";
                    }else if (workflow.Equals("pnt", StringComparison.InvariantCultureIgnoreCase))
                    {
                        utils.Utilityfunctions.callingComponent = "pnt";
                    }else if (workflow.Equals("hng", StringComparison.InvariantCultureIgnoreCase))
                    {
                        utils.Utilityfunctions.callingComponent = "hng";
                    }
                }

            }catch(Exception e)
            {
                Console.WriteLine("Error in setting params: "+e.Message);
            }
            
            
        }



        /// <summary>
        /// Builds a case-insensitive map from each argument that starts with a slash, splitting at
        /// the first equals sign only: /track=a=b gives key /track and value a=b, and a bare
        /// /upload gets the value "true". A repeated key keeps its last value. Separately, the
        /// silent, featisrunning and task_minidump flags are set whenever the lower-cased argument
        /// merely contains those words, even if it does not start with a slash.
        /// </summary>
        private static Dictionary<string, string> ParseArguments(string[] args)
        {
            var result = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

            foreach (var arg in args)
            {
                try
                {
                    if (arg.ToLower().Contains("/silent"))
                    {
                        utils.Utilityfunctions.isSilentApp = true;
                    }
                    if (arg.ToLower().Contains("/featisrunning"))
                    {
                        utils.Utilityfunctions.isFeatRunning = true;
                    }
                    if (arg.ToLower().Contains("/task_minidump"))
                    {
                        utils.Utilityfunctions.Dumpsonly = true;
                    }
                    if (arg.StartsWith("/"))
                    {
                        var parts = arg.Split(new[] { '=' }, 2);
                        var key = parts[0].Trim();
                        if (parts.Length == 2)
                        {
                            var value = parts[1].Trim();
                            result[key] = value;
                        }
                        else
                        {
                            result[key] = "true";
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine($"Error processing argument '{arg}': {e.Message}");
                }
            }

            return result;
        }
        /// <summary>
        /// Restores and focuses the main window of the first other process with this executable's
        /// name, then stops looking; if there is no such process, nothing happens.
        /// </summary>
        private static void BringRunningInstanceToFront()
        {
            var current = Process.GetCurrentProcess();
            foreach (var process in Process.GetProcessesByName(current.ProcessName))
            {
                if (process.Id != current.Id)
                {
                    var handle = process.MainWindowHandle;
                    ShowWindowAsync(handle, SW_RESTORE);
                    SetForegroundWindow(handle);
                    break;
                }
            }
        }
    }
}
