/*
 * Every write, flush and shutdown takes one lock, so the UI thread and worker threads can log at
 * the same time without interleaving lines. LoggerInitialize opens the file in append mode.
 * shutDown disposes the writer and clears it, which is what makes later calls do nothing.
 */
using System;
using System.IO;

namespace utils
{
    /// <summary>
    /// Writes the program's debug log to Acrobat_Diagnostics\AcrobatDiagnosticsDebugOutput.log under
    /// the user temp folder. A call before LoggerInitialize or after shutDown is ignored.
    /// </summary>
    public static class Logging
    {
        private static readonly object logLock = new object();
        private static StreamWriter writer;
        public static string logFilePath;

        public static void LoggerInitialize()
        {
            lock (logLock)
            {
                // Runs before Utilityfunctions.setTempDir, so the folder is worked out here.
                string logDir = Path.GetTempPath() + Constants.AcroMonFolder + Path.DirectorySeparatorChar;
                Directory.CreateDirectory(logDir);
                logFilePath = logDir + Constants.DebugOutputLogFile;
                // Append keeps the lines of earlier runs, FileShare.ReadWrite lets other programs
                // open the file while it is held, and AutoFlush pushes out each line as soon as it
                // is written.
                writer = new StreamWriter(new FileStream(logFilePath, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)) { AutoFlush = true };
            }
        }

        public static void logInfo(string message)
        {
            write("INFO", message);
        }

        public static void logWarning(string message)
        {
            write("WARNING", message);
        }

        public static void logError(string message)
        {
            write("ERROR", message);
        }

        private static void write(string level, string message)
        {
            lock (logLock)
            {
                // Each line starts with the local time to the millisecond and the level in
                // brackets, followed by the message.
                writer?.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + level + "] " + message);
            }
        }

        public static void flush()
        {
            lock (logLock)
            {
                writer?.Flush();
            }
        }

        public static void shutDown()
        {
            lock (logLock)
            {
                writer?.Dispose();
                writer = null;
            }
        }
    }
}
