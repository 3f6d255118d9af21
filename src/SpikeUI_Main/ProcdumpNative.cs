using AcroMon;
using utils;

namespace SpikeUI_Main
{
    /// <summary>
    /// Takes a dump of one process through the native Procdump of procdump.dll.
    /// </summary>
    public static class ProcdumpNative
    {
        /// <summary>
        /// Writes folder + pid + ".dmp", the name that ProcInfo.ProcDump_Thread gives a dump.
        /// </summary>
        public static bool TakeDump(int pid, string folder)
        {
            bool taken = DiagnosticToolExec.ProcInfo.Procdump(pid, folder + pid.ToString() + ".dmp", Utilityfunctions.debug_mode);
            Logging.logInfo("Dump of " + pid + " taken: " + taken);
            return taken;
        }
    }
}
