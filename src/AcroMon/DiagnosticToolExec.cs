/*
 * Starts, stops and gathers the output of the helpers used in a capture session: a process trace,
 * a network capture, memory dumps, a registry export and the launch of the target program. Each
 * nested class owns one helper and keeps the ProcessStartInfo and Process it started in instance
 * fields, so stopping or copying must use the same instance that started it. ProcMon and ProcDump
 * derive from CommonDiagnosticToolExec, whose constructor sets the current directory that their
 * bare file names resolve against. Static flags on Utilityfunctions choose which helpers act; Run
 * methods return true when their flag is off, while Download methods return false.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic; //Dictionary
using System.Collections.ObjectModel;//collection
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using utils;
using System.Net;
using System.Threading;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace AcroMon
{
    /*
    This class contains common methods and data. Additionally, inner classes are also defined for running 
    acrobat as well as procmon.exe
    */
    public class DiagnosticToolExec
    {
        /// <summary>
        /// Ends with a separator, so file names can be appended directly; CommonDiagnosticToolExec
        /// makes this folder the current directory.
        /// </summary>
        public static readonly string resourcesFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + Path.DirectorySeparatorChar;
        /// <summary>
        /// Base address that ProcMon and ProcDump append an executable name to when downloading.
        /// </summary>
        public static readonly string remoteUri = "https://live.sysinternals.com/";
        public DiagnosticToolExec()
        {

        }
        /// <summary>
        /// The current directory is process-wide, so after any subclass is constructed, every
        /// relative path in the program resolves against resourcesFolder, not only the paths in
        /// these classes.
        /// </summary>
        public class CommonDiagnosticToolExec
        {
            //All the diagnostics tools have to work with relative paths only
            //Any other relative path should be defined in the respective classes.
            //Which require a static relative path are defined here.
            public CommonDiagnosticToolExec()
            {
                Directory.SetCurrentDirectory(DiagnosticToolExec.resourcesFolder);
            }
        }
        //Common tasks for Acrobat and associated processes
        public class ProcMon:CommonDiagnosticToolExec
        {
            /// <summary>
            /// The trace is written here while running; CopyLogFiles later moves it into
            /// tempOutputDirPath.
            /// </summary>
            public readonly string logFile = Utilityfunctions.tempSystemDirPath + "ProcMonLog.pml";
            /// <summary>
            /// Whether this copy exists decides which argument set ProcmonRun uses.
            /// </summary>
            readonly string AmonpmcFileDestination = Utilityfunctions.tempSystemDirPath + "Amon.pmc";
            public readonly string procmonexepath = Utilityfunctions.tempSystemDirPath + "procmon.exe";
            /// <summary>
            /// One ProcessStartInfo serves both start and stop: ProcmonKill replaces only
            /// Arguments, so it relies on ProcmonRun having already set FileName and the window
            /// options.
            /// </summary>
            readonly ProcessStartInfo procmonprocess = new ProcessStartInfo();
            private Process exeProcess = new Process();
            /// <summary>
            /// Holds the process started by ProcmonRun, because exeProcess is overwritten by the
            /// terminate call; ProcmonForceKill and isParentProcMonRunning look only at this field.
            /// </summary>
            private Process procmonParentexeProcess;
            public bool dirtyOutput = false;
            /// <summary>
            /// Starts the same executable again with /Terminate and waits up to 90000 ms for that
            /// call to exit. False means it was still running after the wait. Every exception
            /// returns true; an InvalidOperationException is additionally logged as the trace never
            /// having started.
            /// </summary>
            public bool ProcmonKill()
            {
                try
                {
                    procmonprocess.Arguments = "/Terminate";
                    exeProcess = Process.Start(procmonprocess);
                    exeProcess.WaitForExit(90000);
                    if (!exeProcess.HasExited)
                    {
                        Logging.logInfo("Procmon did not exit timely. Procmon file maybe corrupt");
                        return false;
                    } 
                    return true;
                }
                catch (Exception e)
                {
                    if (e is InvalidOperationException) //this case is guaranteed when the process is yet to start
                    {
                        Logging.logError("Procmon did not initialize");
                    }
                    return true;
                }
            }
            /// <summary>
            /// Kills only the process kept from ProcmonRun, not its children. True means a kill was
            /// issued; false means nothing was running or the kill threw.
            /// </summary>
            public bool ProcmonForceKill()
            {
                try
                {
                    if (procmonParentexeProcess != null && !procmonParentexeProcess.HasExited)
                    {
                        procmonParentexeProcess.Kill();
                        return true;
                    }
                    return false;
                }
                catch(Exception e) {
                    Logging.logError("Problem in killing procmon" + e.ToString());
                    return false;
                }
                
            }
            /// <summary>
            /// Returns false both when nothing was started and when the process state cannot be
            /// read.
            /// </summary>
            public bool isParentProcMonRunning()
            {
                try
                {
                    if (procmonParentexeProcess != null)
                    {
                       return !procmonParentexeProcess.HasExited;
                    }
                    return false;
                }
                catch(Exception e)
                {
                    Logging.logError("Exception" + e.ToString());
                    return false;
                }
            }
            /// <summary>
            /// Acts only when Utilityfunctions.procmon is set, and returns false otherwise. The
            /// configuration file is copied from the current directory on every call, before the
            /// executable check, so a changed Amon.pmc replaces the earlier copy even when the
            /// executable is already present. A missing executable is downloaded without asking,
            /// unlike the two other download methods, which prompt first.
            /// </summary>
            public bool ProcmonDownloadifNotPresent()
            {
                try
                {
                    if (Utilityfunctions.procmon )
                    {    
                        if (File.Exists("Amon.pmc"))
                        {
                            File.Copy("Amon.pmc", AmonpmcFileDestination, true);
                        }
                        if (File.Exists(procmonexepath))
                        {
                            return true;
                        }
                        else
                        {
                            Logging.logInfo("Downloading Procmon");
                            string remoteFileName = "procmon.exe";
                            WebClient client = new WebClient();
                            string completeRemoteUri = DiagnosticToolExec.remoteUri + remoteFileName;
                            client.DownloadFile(completeRemoteUri, Utilityfunctions.tempSystemDirPath + Path.DirectorySeparatorChar + remoteFileName);
                            return true;
                        }
                    }
                    return false;
                }
                catch (Exception exception) 
                {
                    Logging.logError(exception.ToString());
                    return false;
                }
            }
            /// <summary>
            /// Looks first for a copy in tempSystemDirPath, then for one in the current directory,
            /// and only then offers a download. freshDLFiddler becomes true only after a new
            /// download, and FiddlerRun uses it to decide whether to ask again before running.
            /// Declining clears Utilityfunctions.fiddler but still returns true, so the session
            /// continues and FiddlerRun then does nothing.
            /// </summary>
            public bool FiddlerDownload(out bool freshDLFiddler)
            {
                freshDLFiddler = false;
                try
                {
                    string fiddlerSetupName = "FiddlerCapSetup.exe";
                    if (Utilityfunctions.fiddler)
                    {
                        if (File.Exists(Utilityfunctions.tempSystemDirPath + fiddlerSetupName))
                        {
                            Utilityfunctions.log_textbox_exposewrap("FiddlerCap already exists...");
                            return true;
                        }
                        else
                        {
                            if (File.Exists(fiddlerSetupName) && !File.Exists(Utilityfunctions.tempSystemDirPath + fiddlerSetupName))
                            {
                                Utilityfunctions.log_textbox_exposewrap("FiddlerCap already exists...");
                                File.Copy(fiddlerSetupName, Utilityfunctions.tempSystemDirPath + fiddlerSetupName, true);
                                return true;
                            }
                            else
                            {
                                DialogResult result = MessageBox.Show("Do you want to download FiddlerCap and run it?", "Question", MessageBoxButtons.YesNo);
                                if (result == DialogResult.Yes)
                                {
                                    Utilityfunctions.log_textbox_exposewrap("Downloading FiddlerCap...");
                                    string remoteUri = "https://telerik-fiddler.s3.amazonaws.com/fiddler/";
                                    WebClient client = new WebClient();
                                    Uri uri = new Uri(remoteUri + fiddlerSetupName);
                                    client.DownloadFile(uri, Utilityfunctions.tempSystemDirPath + fiddlerSetupName);
                                    freshDLFiddler = true;
                                    return true;
                                }
                                else
                                {
                                    Utilityfunctions.fiddler = false;
                                    return true;//continue tracing
                                }
                            }
                        }
                    }
                    return false;
                }
                catch (Exception exception)
                {
                    // A failed download is both shown to the user and logged, and the method
                    // returns false.
                    MessageBox.Show("Unable to download FiddlerCap. Continuing without network logs.", "Alert", MessageBoxButtons.OK);
                    Logging.logError(exception.ToString());
                    return false;
                }
            }
            /// <summary>
            /// With the flag off, returns true without starting anything. Any earlier trace at
            /// logFile is deleted first so the backing file starts fresh. The configuration is
            /// loaded when the copied Amon.pmc exists; otherwise the trace runs with /NoFilter. The
            /// process is kept in procmonParentexeProcess as well as exeProcess.
            /// </summary>
            public bool ProcmonRun()
            {
                if (Utilityfunctions.procmon )
                {   
                    try
                    {
                        Utilityfunctions.delExistingFile(logFile);

                        if (File.Exists(AmonpmcFileDestination))
                        {
                            procmonprocess.Arguments = " /AcceptEula " + " /Quiet /LoadConfig Amon.pmc /Minimized /backingfile " + logFile;
                        }
                        else
                        {
                            procmonprocess.Arguments = " /AcceptEula " + " /NoFilter /Quiet "  + " /Minimized /backingfile " + logFile;
                        }
                        procmonprocess.FileName = procmonexepath;
                        procmonprocess.UseShellExecute = false;
                        procmonprocess.WindowStyle = ProcessWindowStyle.Hidden;//Silent Mode;
                        exeProcess = Process.Start(procmonprocess);
                        procmonParentexeProcess = exeProcess;

                        //this step is to wait until procmon start for seconds if procmon does not start in certain seconds it is 
                        //considered to be failed 
                        for (int i = 0; i < 10; i++) 
                        {
                            // A nonzero first entry from iterateChildren ends the wait early.
                            // After ten misses, about 5 seconds of 500 ms sleeps, the loop falls
                            // through, so a slow start is not treated as a failure here.
                            if (Utilityfunctions.iterateChildren(exeProcess.Id)[0] != 0)
                            {
                                break;
                            }
                            else
                            {
                                Thread.Sleep(500);
                            }
                         }
                            
                        // Success needs only that the started process is still alive after the
                        // wait.
                        if(exeProcess == null || exeProcess.HasExited) //If the process is null or has exited the proccess was not started
                        {
                            Logging.logError("Procmon did not launch");
                            return false;
                        }
                            return true;



                        }
                    catch (Exception exception)
                    {
                        Logging.logError(exception.ToString());
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            /// <summary>
            /// When freshDLFiddler is false, an existing installer is being reused, so the user is
            /// asked first; declining returns false. The installer runs silently into
            /// fiddlerbinpath. WaitForExit then blocks with no timeout, because the capture
            /// executable exists only once setup has finished. The capture program is started from
            /// that folder without waiting for it, and with the flag off the method returns true.
            /// </summary>
            public bool FiddlerRun(bool freshDLFiddler)
            {
                if (Utilityfunctions.fiddler)
                {
                    if (freshDLFiddler == false)
                    {
                        DialogResult result = MessageBox.Show("FiddlerCap already exists. Do you want to run it?", "Question", MessageBoxButtons.YesNo);
                        if (result != DialogResult.Yes)
                        {
                            return false;
                        }
                    }
                    try
                    {
                        Utilityfunctions.log_textbox_exposewrap("Launching FiddlerCap...");
                        // Removes the capture log of an earlier run from the output directory
                        // before starting.
                        Utilityfunctions.delExistingFile(Utilityfunctions.tempOutputDirPath + "FiddlerCaplog.pml");
                        string fiddlerbinpath = Utilityfunctions.tempSystemDirPath + "FiddlerCap";
                        ProcessStartInfo fiddlerSetupProcess = new ProcessStartInfo();
                        fiddlerSetupProcess.Arguments = " /S"  + " /D=" + fiddlerbinpath;
                        fiddlerSetupProcess.FileName = Utilityfunctions.tempSystemDirPath + "FiddlerCapSetup.exe";
                        fiddlerSetupProcess.UseShellExecute = false;
                        fiddlerSetupProcess.WindowStyle = ProcessWindowStyle.Hidden;//Silent Mode;
                        exeProcess = Process.Start(fiddlerSetupProcess);
                        for (int i = 0; i < 10; i++)
                        {
                            if (Utilityfunctions.iterateChildren(exeProcess.Id)[0] != 0)
                            {
                                break;
                            }
                            else
                            {
                            Thread.Sleep(500);
                            }
                        }
                        exeProcess.WaitForExit(); //FiddlerCap.exe is there once the installer has finished
                        ProcessStartInfo fiddlerCapProcess = new ProcessStartInfo();
                        fiddlerCapProcess.FileName = fiddlerbinpath + Path.DirectorySeparatorChar + "FiddlerCap.exe";
                        fiddlerCapProcess.UseShellExecute = false;
                        fiddlerCapProcess.WindowStyle = ProcessWindowStyle.Hidden;//Silent Mode;
                        // exeProcess now refers to the running capture program, replacing the
                        // finished installer process.
                        exeProcess = Process.Start(fiddlerCapProcess);
                        return true;
                    }
                    catch (Exception exception)
                    {
                        Logging.logError(exception.ToString());
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
            /// <summary>
            /// Moves the trace into tempOutputDirPath under the same file name by copying,
            /// overwriting an older copy, and then deleting the original. A missing trace is not an
            /// error and returns true; an exception in either step returns false.
            /// </summary>
            public bool CopyLogFiles()
            {
                try
                {
                    if (File.Exists(logFile))
                    {
                        string fileName = Path.GetFileName(logFile);
                        Logging.logInfo("Copying File");
                        string destinationFile = Utilityfunctions.tempOutputDirPath + fileName;
                        File.Copy(logFile, destinationFile, true);
                        Logging.logInfo("Deleting File");
                        File.Delete(logFile);
                    }

                    return true;
                }
                catch (Exception exception)
                {
                    Logging.logError(exception.ToString());
                    return false;
                }
            }


        }
        /// <summary>
        /// Dumps a process and its descendants through the native Procdump export and exports a
        /// registry key, recording handled process IDs in pid_status so that each is dumped once.
        /// dumpWhile drives dumpMonitor on the root process until that process is gone.
        /// </summary>
        public class ProcInfo
        {
            readonly ProcessStartInfo procdumpProcess = new ProcessStartInfo();
            private Process exeProcess = new Process();
            readonly ProcessStartInfo regProcess = new ProcessStartInfo();
            /// <summary>
            /// Maps a process ID to whether it has been handled. Entries are only ever added with
            /// true, so a missing key and false mean the same thing to the TryGetValue checks.
            /// </summary>
            public Dictionary<int, bool> pid_status = new Dictionary<int, bool>();
            private Process regExe = new Process();


            /// <summary>
            /// Native entry point taking the process ID, the output file path and a mode value; the
            /// I1 marshalling reads its result as a one-byte boolean.
            /// </summary>
            [DllImport("procdump.dll", EntryPoint = "Procdump", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            public extern static bool Procdump(int pid, string filearg, int debug_mode);
                    


            public static Stack procdump_handles = new Stack();
            /// <summary>
            /// Starts reg.exe to export the current-user settings key for
            /// Utilityfunctions.acroversion into regInfo.reg under tempDirPath, with /y to
            /// overwrite. It does not wait for reg.exe to finish. dumpMonitor calls it for each
            /// newly dumped process, and every call targets the same file. With regInfo off it
            /// returns true.
            /// </summary>
            public bool regDump(int executingPid) //exports Full reg from corresponding Acrobat product
            {
                if (Utilityfunctions.regInfo)
                {
                    try
                    {
                        string regFile = Utilityfunctions.tempDirPath + "regInfo.reg";
                        regProcess.Arguments = " export \"" + @"HKCU\Software\Adobe\Adobe Acrobat\" + Utilityfunctions.acroversion + "\"" + "    \"" + regFile + "\"  /y ";
                        regProcess.FileName = "reg.exe";
                        regProcess.UseShellExecute = false;
                        regProcess.WindowStyle = ProcessWindowStyle.Hidden;//Silent Mode;
                        regExe = Process.Start(regProcess);
                        Console.WriteLine(regExe.Id + "handle PID");
                        return true;
                    }
                    catch(Exception e) {
                        Logging.logError(e.ToString());
                        return false;
                    }
                }
                else
                    return true;
            }
            /// <summary>
            /// Always returns true, whether or not a process tree was killed.
            /// </summary>
            public bool ProcdumpKill()
            {
                try
                {
                    Utilityfunctions.killProcessTree(exeProcess.Id);
                }
                catch (InvalidOperationException) //the dumps run through procdump.dll, so no process is started here
                {
                    Logging.logInfo("No procdump process to kill");
                }
                return true;
        }

            /// <summary>
            /// Runs the dump on a background thread and returns true at once, so a dump in progress
            /// neither blocks dumpMonitor nor keeps the program alive at exit; the dump's result
            /// never reaches the caller.
            /// </summary>
            public bool ProcDumpRun(int executingPid)
            {
            Thread ProcDump_thread = new Thread(new ParameterizedThreadStart(ProcDump_Thread))
            {
                IsBackground = true
            };
            ProcDump_thread.Start(executingPid);
            ProcDump_thread.Name = executingPid.ToString() +"thread_ProcdumpThread";
                return true;
            }

            /// <summary>
            /// The process ID arrives boxed as object and is unboxed to int. The dump is named
            /// after it, so pid 4120 writes 4120.dmp in tempOutputDirPath, and the native call
            /// receives Utilityfunctions.debug_mode unchanged.
            /// </summary>
            public void ProcDump_Thread(object executingPid)
            {
                string saveFile = Utilityfunctions.tempOutputDirPath + ((int)executingPid).ToString() + ".dmp" ;
                try
                {
                    Procdump((int)executingPid, saveFile, Utilityfunctions.debug_mode);
                }
                catch(Exception e)
                {
                    Logging.logError(e.ToString());
                }
            }
            /// <summary>
            /// Re-runs dumpMonitor on the root process in an endless loop, so children that start
            /// later are found on later passes. The loop ends only when an exception escapes
            /// dumpMonitor: an ArgumentException breaks out quietly, and any other exception is
            /// rethrown to the thread running this.
            /// </summary>
            public void dumpWhile(Object acro_pid)
            {
            while (true)
            {
                try
                {
                    dumpMonitor((int)acro_pid);
                }
                catch (Exception exception)
                {
                    Logging.logError(exception.ToString());
                    if (exception is ArgumentException) //Argument Exception means process # acro_pid not found
                        break;
                    else
                        throw exception;
                }
            }
        }
            public void dumpMonitor(int acro_pid)
            //Given a process ID, dumps it (and exports the registry) if it has not been dumped yet and
            //records it in the dictionary. Then its child processes are listed and each child that has
            //not been dumped yet is passed to dumpMonitor in turn.
            {
                try
                {
                    // GetProcessById throws ArgumentException when the ID no longer belongs to a
                    // running process, which is the case the catch below tests for.
                    string statusqueryname = Process.GetProcessById(acro_pid).ProcessName;
                    // In browser mode, any process whose lowercased name is not one of the three
                    // tested names is recorded as handled without a dump, so only those names get
                    // dumped; with browser mode off, nothing is filtered. Dictionary.Add throws
                    // ArgumentException for a key already present, so revisiting such a process
                    // lands in the catch below, where it is only logged because the process still
                    // exists.
                    if ((statusqueryname.ToLower()) != "acrord32" && (statusqueryname.ToLower()) != "acrobat" &&  Utilityfunctions.browser && (statusqueryname.ToLower()) != "iexplore")
                    {
                        pid_status.Add(acro_pid, true);

                    }
                    bool current_acro_status;
                    // TryGetValue leaves the flag false for an unseen ID, which is what triggers
                    // the first dump.
                    pid_status.TryGetValue(acro_pid, out current_acro_status);
                    if (!current_acro_status)
                    {
                        // A new process is dumped after a 500 ms pause, and the dump runs on its
                        // own thread via ProcDumpRun; the registry export starts right after, and
                        // the ID is then recorded.
                        Thread.Sleep(500);
                        ProcDumpRun(acro_pid);
                        regDump(acro_pid);
                        pid_status.Add(acro_pid, true);
                    }

                    // Children not yet recorded are handled depth-first by recursion. A 0 entry or
                    // an already handled child costs only a 500 ms pause, so a root whose list is
                    // {0} sleeps 500 ms per pass and recurses into nothing.
                    int[] current_acro_childrenpids = Utilityfunctions.iterateChildren(acro_pid);
                    foreach (int pid in current_acro_childrenpids)
                    {
                        bool current_child_status;
                        pid_status.TryGetValue(pid, out current_child_status);
                        if (pid != 0 && !current_child_status)
                        {

                            dumpMonitor(pid);

                        }
                        else
                        {
                            Thread.Sleep(500); //Taking a pause after each iteratation
                            continue;
                        }
                    }

                }
                catch (Exception exception)
                {
                    Logging.logError(exception.ToString());
                    // All other exceptions, and an ArgumentException while the process still
                    // exists, are only logged, which ends the scan of this branch for the current
                    // pass.
                    if (exception is ArgumentException && Utilityfunctions.GetProcessById(acro_pid) == null)
                    {
                        throw; //this process has gone: dumpWhile stops when it is the first one, else the next pass goes on
                    }
                }


            }
        }
        public class RegDump
        {
        }
        /// <summary>
        /// Launches the target executable and keeps its Process so that acroKill can end the whole
        /// tree.
        /// </summary>
        public class Acrobat
        {

            private ProcessStartInfo acroProcess = new ProcessStartInfo();
            public Process exeProcess = new Process();

            /// <summary>
            /// Requires a successful acroRun first: on a Process that was never started, Id throws
            /// InvalidOperationException, and this method does not catch it.
            /// </summary>
            public bool acroKill()
            {
                Utilityfunctions.killProcessTree(exeProcess.Id);
                return true;
            }
            /// <summary>
            /// Starts targetExe through the shell, maximized and with the user profile loaded. In
            /// browser mode, browser_url is the only argument; otherwise no arguments are passed.
            /// Returns the new process ID, or -1 if starting throws.
            /// </summary>
            public int acroRun(string targetExe)
            {
                try
                {
                    if (!Utilityfunctions.browser)
                    {
                        acroProcess.Arguments = String.Empty;
                        acroProcess.FileName = targetExe;
                        Console.WriteLine(targetExe);

                        acroProcess.UseShellExecute = true;
                        acroProcess.WindowStyle = ProcessWindowStyle.Maximized;
                        acroProcess.LoadUserProfile = true;
                        exeProcess = Process.Start(acroProcess);

                    }
                    else
                    {
                        acroProcess.Arguments = Utilityfunctions.browser_url;
                        acroProcess.FileName = targetExe;

                        Console.WriteLine(targetExe);

                        acroProcess.UseShellExecute = true;
                        acroProcess.WindowStyle = ProcessWindowStyle.Maximized;
                        acroProcess.LoadUserProfile = true;
                        exeProcess = Process.Start(acroProcess);
                    }

                 
                    return exeProcess.Id;
                }
                catch (Exception exception)
                {

                    Logging.logError(exception.ToString());
                    return -1;
                }
            }

        }
        /// <summary>
        /// Dumps, once and in turn, every running process that has the configured executable name,
        /// using the external procdump.exe. ProcInfo, by contrast, uses the native export and
        /// follows child processes.
        /// </summary>
        public class ProcDump:CommonDiagnosticToolExec
        {
            readonly string procdumpexepath = Utilityfunctions.tempSystemDirPath + "procdump.exe";
            string processname = AcrobatVersionInfo.exename;
            /// <summary>
            /// Read once when the instance is created, so a later change to procdumpmini does not
            /// switch this instance's dump type.
            /// </summary>
            bool needminidump = Utilityfunctions.procdumpmini;//either Entire dump or minidump 
            readonly string logFile = Utilityfunctions.tempSystemDirPath + "ProcMonLog.pml";
            readonly ProcessStartInfo procdumpprocess = new ProcessStartInfo();
            private Process exeProcess = new Process();
            /// <summary>
            /// Active when either dump flag is set; returns false otherwise. It looks for an
            /// existing copy in tempSystemDirPath, then for one in the current directory, then asks
            /// before downloading. Declining clears both flags and returns true, so ProcdumpRun
            /// then does nothing and tracing goes on.
            /// </summary>
            public bool ProcdumpDownloadifNotPresent()
            {
                try
                {
                    if (Utilityfunctions.procdumpmini || Utilityfunctions.procdumpFull)
                    {
                        if (File.Exists(procdumpexepath))
                        {
                            return true;
                        }
                        else
                        {
                            if (File.Exists("procdump.exe") && !File.Exists(procdumpexepath))
                            {
                                File.Copy("procdump.exe", procdumpexepath, true);
                                return true;
                            }
                            else
                            {
                                DialogResult result = MessageBox.Show("Do you want to download process dump(Procdump) and run it?", "Question", MessageBoxButtons.YesNo);
                                if (result == DialogResult.Yes)
                                {
                                    string remoteFileName = "procdump.exe";
                                    WebClient client = new WebClient();
                                    Uri uri = new Uri(DiagnosticToolExec.remoteUri + remoteFileName);
                                    client.DownloadFile(uri, Utilityfunctions.tempSystemDirPath + Path.DirectorySeparatorChar + remoteFileName);
                                    return true; //downloaded Successfully

                                }
                                else
                                {
                                    Utilityfunctions.procdumpmini = Utilityfunctions.procdumpFull = false;
                                    return true;//continue tracing
                                }
                            }
                        }
                    }
                    return false;
                }
                catch (Exception exception)
                {
                    Logging.logError(exception.ToString());
                    return false;
                }
            }

            /// <summary>
            /// Uses -mm when needminidump is set and -ma otherwise, then runs the executable once
            /// per matching process and waits for each run before the next. A failure for one
            /// process is logged and the loop continues. Standard output is read to the end before
            /// WaitForExit, so the child cannot stall on a full output pipe. Returns false only if
            /// listing the processes throws.
            /// </summary>
            public bool ProcdumpRun()
            {
                if (Utilityfunctions.procdumpmini || Utilityfunctions.procdumpFull)
                {
                    try
                    {
                        string minidumpFlag = "-ma";
                        if (needminidump)
                        {
                            minidumpFlag = "-mm";
                        }
                        else
                        {
                            minidumpFlag = "-ma";
                        }
                        Process[] acrobatProcesses = Utilityfunctions.getProcessByName(processname);
                        foreach (Process p in acrobatProcesses)
                        {
                            try
                            {
                                string saveFile = Utilityfunctions.tempOutputDirPath;
                                procdumpprocess.Arguments = "-accepteula " + minidumpFlag + " " + p.Id + " " + saveFile;
                                procdumpprocess.FileName = Utilityfunctions.tempSystemDirPath + Path.DirectorySeparatorChar + "procdump.exe";
                                procdumpprocess.WindowStyle = ProcessWindowStyle.Hidden;
                                procdumpprocess.RedirectStandardOutput = true;
                                procdumpprocess.RedirectStandardError = true;
                                procdumpprocess.CreateNoWindow = true;
                                procdumpprocess.UseShellExecute = false;
                                procdumpprocess.WindowStyle = ProcessWindowStyle.Normal;
                                // using var disposes the Process at the end of each loop
                                // iteration.
                                using var proc = new Process { StartInfo = procdumpprocess };
                                Logging.logInfo("Command" + procdumpprocess.FileName + " " + procdumpprocess.Arguments);
                                proc.Start();
                                string stdout = proc.StandardOutput.ReadToEnd();
                                proc.WaitForExit();
                                Console.WriteLine(stdout);
                            }
                            catch (Exception exception)
                            {
                                Logging.logError(exception.ToString());
                                Console.WriteLine("Error on running dump for pid" + p.Id);
                            }

                        }
                        return true;
                    }
                    catch (Exception exception)
                    {
                        Logging.logError(exception.ToString());
                        return false;
                    }
                }
                else
                {
                    return true;
                }
            }
        }
    }
}
