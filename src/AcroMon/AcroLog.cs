/*
 * Switches the application's diagnostic logging on and off through two DWORD values under one
 * current-user registry key, and copies the resulting log folder into the output directory. The
 * static fields fix the key path, the value names and the values written, and all methods share
 * them. Reads, writes and deletes go through RegistryUtil. The registry and copy methods catch
 * their own exceptions, log them, and report failure as null or false instead of throwing.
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
    ###SCRIPT FOR COLLECTING ACROBAT LOGS###
    */
    public class AcroLog
    {
        public bool returnInfo = false;
        /// <summary>
        /// Built once, when the class is first used, from the version and product values held by
        /// AcrobatVersionInfo at that moment; changing those values later does not change this
        /// path.
        /// </summary>
        public static String SourceAcroLogFolder = Utilityfunctions.getLocalLowPath() + "\\Adobe\\Acrobat\\" + AcrobatVersionInfo.version + Path.DirectorySeparatorChar + AcrobatVersionInfo.product + Path.DirectorySeparatorChar + "AcroLog";
        public static String acrologRegistryName = "uEnableAcroLogging";
        public static String sustainAcrologRegistryName = "bSustainAcroLogging";
        public static String acrologRegistryvalue = "15";
        public static String sustainAcrologRegistryvalue = "1";
        /// <summary>
        /// Both value names live under this subkey of the key returned by getAcrobatRegistryKey, in
        /// the hive given by acrologRegistryType.
        /// </summary>
        public static String acrologRegistryPath = Utilityfunctions.getAcrobatRegistryKey() + "\\AcroLogging";
        /// <summary>
        /// tempOutputDirPath is joined by plain concatenation, so it must already end in a
        /// separator for the AcroLog folder to land inside it rather than beside it.
        /// </summary>
        public static String destination = Utilityfunctions.tempOutputDirPath + "AcroLog";
        public static WinRegistry acrologRegistryType = WinRegistry.HKEY_CURRENT_USER;

        /// <summary>
        /// Returns the value as text. It returns null both when the value is absent and when the
        /// read throws, so callers cannot tell a missing value from a failed read.
        /// </summary>
        public static String ReadAcroLogRegistry()
        {
            try
            {
                Object regValue = RegistryUtil.ReadRegistryKey(acrologRegistryPath, acrologRegistryName, acrologRegistryType);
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

        public static String ReadSustainAcroLogRegistry()
        {
            try
            {
                Object regValue = RegistryUtil.ReadRegistryKey(acrologRegistryPath, sustainAcrologRegistryName, acrologRegistryType);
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
        /// Any non-empty stored text counts as enabled, so a stored 0 still returns true; only a
        /// missing value or a failed read gives false.
        /// </summary>
        public static bool isAcrologEnabled()
        {
            if (String.IsNullOrEmpty(ReadAcroLogRegistry()))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public static bool isSustainAcrologEnabled()
        {
            if (String.IsNullOrEmpty(ReadSustainAcroLogRegistry()))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// The flag returned by CreateRegistryKey is only logged, and an exception is only logged,
        /// so the caller gets no result from this method.
        /// </summary>
        public static void EnableAcroLog()
        {
            try
            {
                bool Created = RegistryUtil.CreateRegistryKey(acrologRegistryType, acrologRegistryPath, acrologRegistryName, acrologRegistryvalue, RegistryValueKind.DWord);
                Logging.logInfo("AcroLog Registry Created:" + Created.ToString());
            }
            catch (Exception exception)
            {
                Logging.logError(exception.Message);
            }
        }

        public static void EnableSustainAcroLog()
        {
            try
            {
                bool Created = RegistryUtil.CreateRegistryKey(acrologRegistryType, acrologRegistryPath, sustainAcrologRegistryName, sustainAcrologRegistryvalue, RegistryValueKind.DWord);
                Logging.logInfo("SustainAcroLog Registry Created:" + Created.ToString());
            }
            catch (Exception exception)
            {
                Logging.logError(exception.Message);
            }
        }

        /// <summary>
        /// Removes only acrologRegistryName; the sustain setting is removed separately by
        /// DisableSustainAcroLog, so turning logging fully off takes both calls.
        /// </summary>
        public static void DisableAcroLog()
        {
            try
            {
                RegistryUtil.DeleteRegistryKey(acrologRegistryType, acrologRegistryPath, acrologRegistryName);
            }
            catch (Exception exception)
            {
                Logging.logError(exception.Message);
            }
        }

        public static void DisableSustainAcroLog()
        {
            try
            {
                RegistryUtil.DeleteRegistryKey(acrologRegistryType, acrologRegistryPath, sustainAcrologRegistryName);
            }
            catch (Exception exception)
            {
                Logging.logError(exception.Message);
            }
        }

        /// <summary>
        /// iSilentApp suppresses only the on-screen progress line; the log line is always written.
        /// The destination is created before the recursive copy, and any exception from either step
        /// is logged and returned as false.
        /// </summary>
        public static bool CopyAcroLog(bool iSilentApp = false)
        {
            try
            {
                Logging.logInfo("Copying AcroLog files...");
                if (!iSilentApp)
                {
                    Utilityfunctions.log_textbox_exposewrap("Copying AcroLog files...");
                }
                Directory.CreateDirectory(destination);
                Utilityfunctions.CopyDirectory(SourceAcroLogFolder, destination, true);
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
