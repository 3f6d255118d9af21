/*
 * Copies Acrobat's IPM log files from the per-user LocalLow Adobe\Acrobat\<version> folder into an
 * IPMLogs subfolder of the run's output folder. Each name in Constants.IPMLogFiles is copied with
 * its extension changed to .lic.
 */
using System;
using System.IO;
using utils;

namespace AcroMon
{
    public class IPMLogs
    {

        public bool returnInfo;
        public static string DefaultSourceFolder = Utilityfunctions.getLocalLowPath() + "\\Adobe\\Acrobat\\" + AcrobatVersionInfo.version;
        public static string RegistryName = "PDFMLogLevel";
        public static string RegistryNameForlogPath = "PDFMLogPath";
        public static string Registryvalue = "3";
        /// <summary>
        /// This is fixed when the class is first used, so setTempDir must already have set
        /// tempOutputDirPath for it to point into the timestamped output folder.
        /// </summary>
        public static string destination = Utilityfunctions.tempOutputDirPath + "IPMLogs";
        public static RegistryUtil.WinRegistry acrologRegistryType = RegistryUtil.WinRegistry.HKEY_CURRENT_USER;
        public static bool DeleteAcroLogRegistryonCompletion = false;

        public static bool CopyIPMLogs()
        {
            try
            {
                Utilityfunctions.log_textbox_exposewrap("Copying IPM files...");

                Directory.CreateDirectory(destination);

                foreach (var f  in Constants.IPMLogFiles)
                {
                    var acrologFile = Path.Combine(DefaultSourceFolder, f);

                    var destFileName = Path.Combine(destination, Path.ChangeExtension(f, "lic"));

                    // CopyFile logs a missing source instead of throwing, so the method still
                    // returns true.
                    Utilityfunctions.CopyFile(acrologFile, destFileName, false);

                }
                return true;
            }
            catch (Exception ex)
            {
                Logging.logError(ex.ToString());
                return false;
            }
        }

    }
}
