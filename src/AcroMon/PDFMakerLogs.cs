/*
 * Sets and clears a log-level value in a version-specific settings key under the current user, and
 * copies a fixed list of log files into the output directory. The source folder comes from a
 * second registry value when one is stored, and from the user temp folder otherwise. Registry
 * access goes through RegistryUtil, and each method logs exceptions instead of throwing them.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows.Forms;
using utils;

using static utils.RegistryUtil;

namespace AcroMon
{
    /*
    ###SCRIPT FOR COLLECTING PDFMaker LOGS###
    */
    public class PDFMakerLogs
    {
        /// <summary>
        /// Fallback source folder, used when no log path value is stored.
        /// </summary>
        public static String DefaultSourceFolder = Path.GetTempPath();
        public static String RegistryName = "PDFMLogLevel";
        public static String RegistryNameForlogPath = "PDFMLogPath";
        public static String Registryvalue = "3";
        public bool returnInfo = false;
        /// <summary>
        /// Built once, when the class is first used, from the version held by AcrobatVersionInfo at
        /// that moment.
        /// </summary>
        public static String RegistryPath = Utilityfunctions.getAdobeRegistryKey() + "\\PDFMaker\\" + AcrobatVersionInfo.version + "\\Global\\Settings";
        public static String destination = Utilityfunctions.tempOutputDirPath + "PDFMakerLogs";

        public static WinRegistry acrologRegistryType = WinRegistry.HKEY_CURRENT_USER;
        public static bool DeleteRegistryonCompletion = false;

        /// <summary>
        /// Returns the stored log path, or the temp folder when no value exists, or null when the
        /// read throws. In the null case, CopyPDFMakerLog's Path.Combine throws, and the copy
        /// returns false.
        /// </summary>
        public static string GetSourcedirectoryPath()
        {
            try
            {
                Object regValue = RegistryUtil.ReadRegistryKey(RegistryPath, RegistryNameForlogPath, acrologRegistryType);
                if (regValue != null)
                {
                    return regValue.ToString();
                }
                return DefaultSourceFolder;
            }
            catch (Exception exception)
            {
                Logging.logError(exception.Message);
                return null;
            }
        }
        public static String ReadPDFMakerLogRegistry()
        {
            try
            {
                Object regValue = RegistryUtil.ReadRegistryKey(RegistryPath, RegistryName, acrologRegistryType);
                if (regValue != null)
                {
                    return regValue.ToString();
                }
                return null;
            }
            catch (Exception exception)
            {
                Logging.logError(exception.Message);
                return null;
            }
        }

        /// <summary>
        /// Any non-empty stored level counts as enabled, including one different from
        /// Registryvalue.
        /// </summary>
        public static bool isEnabled()
        {
            if (String.IsNullOrEmpty(ReadPDFMakerLogRegistry()))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The flag returned by CreateRegistryKey decides whether an info line or an error line is
        /// logged; an exception is only logged.
        /// </summary>
        public static void EnableLog()
        {
            try
            {
                bool Created = RegistryUtil.CreateRegistryKey(acrologRegistryType, RegistryPath, RegistryName, Registryvalue, RegistryValueKind.DWord);
                if (Created)
                {
                    Logging.logInfo("PDFMaker Registry Created");
                }
                else
                {
                    Logging.logError("PDFMaker Registry not Created:");
                }
            }
            catch (Exception exception)
            {
                Logging.logError(exception.Message);
            }
        }

        /// <summary>
        /// Removes only the level value; the log path value stays as it is.
        /// </summary>
        public static void DisablePDFMakerLogs()
        {
            try
            {
                RegistryUtil.DeleteRegistryKey(acrologRegistryType, RegistryPath, RegistryName);
            }
            catch (Exception exception)
            {
                Logging.logError(exception.Message);
            }
        }

        /// <summary>
        /// Each name in Constants.PDFMakerLogFiles is copied from the source folder to the same
        /// name under destination, with false as the third argument. The list is walked in order,
        /// and the first exception stops the loop and returns false.
        /// </summary>
        public static bool CopyPDFMakerLog()
        {
            try
            {
                string sourceFolder = GetSourcedirectoryPath();
                Utilityfunctions.log_textbox_exposewrap("Copying PDFMaker files...");
                Directory.CreateDirectory(destination);
                foreach (string fileName in Constants.PDFMakerLogFiles)
                {
                    string sourceFile = Path.Combine(sourceFolder, fileName);
                    string destFile = Path.Combine(destination, fileName);
                    Utilityfunctions.CopyFile(sourceFile, destFile, false);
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
}
