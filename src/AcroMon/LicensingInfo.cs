/*
 * Copies licensing-related logs from the user's temp folder into a LicensingLogs folder under
 * tempOutputDirPath. The constructor does all the work, so creating an instance is the whole
 * operation, and it acts only when Utilityfunctions.licenseinfo is set. Two single files are
 * copied with CopyFiles and three temp subfolders with the recursive CopyDirectory. A missing
 * source is skipped, and errors are logged rather than thrown, so the caller gets no result.
 */
using System;
using System.IO;
using utils;

namespace AcroMon
{
    /*
    ######This is a class for LicensingInfoLogging######
    */

    public class LicensingInfo
    {
        // for collecting Licensing logs 
        public string DestinationLicensingFolder = "LicensingLogs";
        public bool returnInfo = false;
        public LicensingInfo()
        {
            LicensingLogs();
        }
        /// <summary>
        /// Copies one file by name into the licensing folder, overwriting any earlier copy. It
        /// relies on LicensingLogs having created that folder first, and returns true when the
        /// source file is absent.
        /// </summary>
        bool CopyFiles(string source)
        {
            //Acrobat Licensing logging
            try
            {
                if (File.Exists(source))
                {
                    string fileName = Path.GetFileName(source);
                    string destinationFile = Utilityfunctions.tempOutputDirPath + DestinationLicensingFolder + Path.DirectorySeparatorChar + fileName;
                    File.Copy(source, destinationFile, true);
                }
                return true;
            }
            catch (Exception exception)
            {
                Logging.logError(exception.ToString());
                return false;
            }
        }
        /// <summary>
        /// Each recursive call has its own catch, so an exception stops only the level where it
        /// happens: a failing subfolder ends its own copy while its remaining siblings are still
        /// processed. Files at each level are copied before descending.
        /// </summary>
        static void CopyDirectory(string sourceDir, string destinationDir, bool recursive) 
        {
            try
            {
                // Get information about the source directory
                var dir = new DirectoryInfo(sourceDir);

                // Check if the source directory exists
                if (!dir.Exists)
                {
                    Logging.logInfo("Source directory not found: " + dir.FullName);
                    return;
                }
                // Cache directories before we start copying
                DirectoryInfo[] dirs = dir.GetDirectories();

                // Create the destination directory
                Directory.CreateDirectory(destinationDir);

                // Get the files in the source directory and copy to the destination directory
                foreach (FileInfo file in dir.GetFiles())
                {
                    string targetFilePath = Path.Combine(destinationDir, file.Name);
                    file.CopyTo(targetFilePath, true);
                }

                // If recursive and copying subdirectories, recursively call this method
                if (recursive)
                {
                    foreach (DirectoryInfo subDir in dirs)
                    {
                        string newDestinationDir = Path.Combine(destinationDir, subDir.Name);
                        CopyDirectory(subDir.FullName, newDestinationDir, true);
                    }
                }
            }
            catch (Exception exception)
            {
                Logging.logError(exception.ToString());
            }
        }
        /// <summary>
        /// Creates the destination root and its three subfolders before any copying, because
        /// CopyFiles writes into the root without creating it. Path.GetTempPath ends with a
        /// separator, so names are appended directly: a temp path of C:\T\ gives C:\T\NGL. Returns
        /// false when the flag is off or a step throws.
        /// </summary>
        bool LicensingLogs()
        {
            try
            {
                if (Utilityfunctions.licenseinfo)
                {
                    string logFile = "acroNGLLog.txt";
                    string logFile_dist = "distNGLLog.txt";
                    string destinationPath = Utilityfunctions.tempOutputDirPath + DestinationLicensingFolder;
                    string destinationNGLPath = destinationPath + Path.DirectorySeparatorChar + "NGL";
                    string destinationacrobatsbxPath = destinationPath + Path.DirectorySeparatorChar + "acrobat_sbx";
                    string destinationacroCefPath = destinationPath + Path.DirectorySeparatorChar + "acrocef_low";
                    Directory.CreateDirectory(destinationPath);
                    Directory.CreateDirectory(destinationNGLPath);
                    Directory.CreateDirectory(destinationacrobatsbxPath);
                    Directory.CreateDirectory(destinationacroCefPath);
                    // Acrobat Licensing logging
                    string source = Path.GetTempPath() + logFile;
                    CopyFiles(source);

                    //Distiller licensing logging
                    string distSource = Path.GetTempPath() + logFile_dist;
                    CopyFiles(distSource);

                    //Adobe NGL logging 
                    CopyDirectory(Path.GetTempPath() + "NGL", destinationNGLPath, true);

                    // Acrobat sbx logging
                    CopyDirectory(Path.GetTempPath() + "acrobat_sbx", destinationacrobatsbxPath, true);

                    // acrocef sbx logging

                    CopyDirectory(Path.GetTempPath() + "acrocef_low", destinationacroCefPath, true);

                    return true;
                }
                else
                    return false;
            }
            catch (Exception exception)
            {
                Logging.logError(exception.ToString());
                return false;
            }
        }
    }
}
