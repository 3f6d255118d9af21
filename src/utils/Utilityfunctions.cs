/*
 * Static helpers and shared state for an Acrobat/Reader diagnostics collector. setTempDir builds a
 * per-run temp tree with a timestamped output folder, and CreateZIP later packs the allowed files
 * of that folder into one archive. versionInfo fills the status and version fields from the App
 * Paths registry entries and an optional conf.conf. brokerLogEnable uses those fields to point the
 * broker log at a temp file, and brokerLogDisable restores the saved value through the same
 * acrobatRegistryKey. Other members marshal updates to the main form, query process trees over
 * WMI, copy or delete files and folders, and log settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;

namespace utils
{
    public static class Utilityfunctions
    {

        public static bool isSilentApp = false;
        public static bool isFeatRunning = false;
        public static string callingComponent = "abc";
        public static string tempDirPath;
        public static string tempSystemDirPath;
        public static string tempOutputDirPath;
        public static string tempTaskOutputDirPath;
        public static string log_textbox ;
        public static string overriderdr ;
        public static string overrideacrobat;
        public static bool killAcrobat = false;
        public static bool isStandalone = false;
        public static bool CopyDebugLogFile = false;
        public static bool monitoringInProgress = false;
        public static bool LaunchAcrobat = false;
        public static bool launchedViaAcrobat = false;

        /// <summary>
        /// parameterizeArgs only ever turns these switches on, apart from the procdump pair, so
        /// defaults of true stay true.
        /// </summary>
        public static bool procdumpmini = false;
        public static bool procdumpFull = false;
        public static bool acrolog = true;
        public static bool procmon = false;
        public static bool regInfo = true;
        public static bool getdll = false;
        public static bool sysinfo = true;
        public static bool installedAppsInfo = false;
        public static bool fiddler = false;
        public static bool licenseinfo = false;
        public static bool pdfMakerLogs = true;
        public static bool ipmLogs = true;
        public static string readerPath = String.Empty;
        public static string acrobat = String.Empty;

        public static string acrobatRegistryKey = String.Empty;


        public static bool readerStatus = false;
        public static bool acrobatStatus = false;

        /// <summary>
        /// Version labels start as "-1", which is also what versionInfo assigns when a path matches
        /// none of its patterns.
        /// </summary>
        public static string rdrversion = "-1";
        public static string acroversion = "-1";
        /// <summary>
        /// fileListInCurrentWD pushes onto this shared stack without clearing it, so entries
        /// accumulate for the life of the process.
        /// </summary>
        public static Stack fileList = new Stack();
        public static int debug_mode = 0;
        public static bool browser = false;
        public static string browser_url = String.Empty;
        public static string userBrokerLogFilePath = String.Empty;
        public static bool enabledBrokerLog = false;
        public static string brokerLogpath;
        public static bool onceoverriden = false;
        public static bool monitorAcrobat = false;
        /// <summary>
        /// Matches a Users\&lt;name&gt;\AppData segment in any letter case, so that sanitizeString
        /// can mask the account name.
        /// </summary>
        private static readonly Regex userPathRegex = new Regex(@"Users\\[^\\]+\\AppData", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Static fields initialize in declaration order. When getGUID runs here, guid is still
        /// null, so one fresh GUID is generated. zipFileName below can use it only because it is
        /// declared after this field.
        /// </summary>
        public static string guid = getGUID();
        public static string zipFileName = "acroWinLog_" + guid + "_abc.zip";
        public static bool Showupload = true;
        public static int UploadPercentage = 0;

        public static bool Dumpsonly = false;

        /// <summary>
        /// Returns the FileVersion string from the file's version resource, or null when reading it
        /// throws, for example on a missing file.
        /// </summary>
        public static string GetFileVersion(string filePath)
        {
            try
            {
                return FileVersionInfo.GetVersionInfo(filePath).FileVersion;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error retrieving file version: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Returns the executing assembly's version in four-part form, or an empty string on
        /// failure.
        /// </summary>
        public static string GetAssemblyVersion()
        {
            try
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error retrieving version: " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// Rounds to whole megabytes using Math.Round's default round-to-even rule. For example,
        /// 1,572,864 bytes is 1.5 MB and becomes 2, while 2.5 MB also becomes 2. A missing file
        /// yields -1.
        /// </summary>
        public static double getFileSize(string filepath)
        {

            if (File.Exists(filepath))
            {
                FileInfo fi = new FileInfo(filepath);
                var fileSizeInMB = (fi.Length / 1024.0) / 1024.0;
                fileSizeInMB = Math.Round(fileSizeInMB);
                Logging.logInfo("Size of '" + fi.Name + "': " + fileSizeInMB + " MB");
                return fileSizeInMB;
            }
            else
            {
                Logging.logWarning("Zip file not found.");
                return -1;
            }
        }

        /// <summary>
        /// Lazy accessor used by the guid field initializer; later calls return the stored value.
        /// </summary>
        private static string getGUID()
        {
            if (guid == null)
            {
                guid = setGUID();
            }

            return guid;
        }

        /// <summary>
        /// Joins the MAC address of the first interface the OS reports with the current user name.
        /// An empty interface list makes the index throw, and that exception reaches the caller.
        /// </summary>
        private static string getUnitMachineString()
        {
            string _macAds = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()[0].GetPhysicalAddress().ToString();
            string _unitName = Environment.UserName;
            return _macAds + "_" + _unitName;
        }

        /// <summary>
        /// Hashes that string with SHA-512 and renders each byte as two lowercase hex digits. The
        /// result is a 128-character id that stays the same for one machine and account and does
        /// not contain the raw MAC or name.
        /// </summary>
        public static string GetMachineHash()
        {
            var unitMachineString = getUnitMachineString();
            using (var sha512 = System.Security.Cryptography.SHA512.Create())
            {
                byte[] bytes = sha512.ComputeHash(System.Text.Encoding.UTF8.GetBytes(unitMachineString));
                StringBuilder builder = new StringBuilder();

                foreach (byte b in bytes)
                {
                    builder.Append(b.ToString("x2"));
                }

                return builder.ToString();
            }
        }

        public static string setGUID()
        {
            return GenerateNewGuid();
        }

        /// <summary>
        /// Copies conf.conf from the current working directory into tempDirPath and reads overrides
        /// from the copy, so setTempDir must run first. Returns false when there is no conf.conf.
        /// If a copy already exists in the temp folder, File.Copy throws, the error is logged, and
        /// the existing copy is read instead.
        /// </summary>
        public static bool configOverrides()
        {
            string confPath = tempDirPath + Path.DirectorySeparatorChar + "conf.conf";

            try
            {
                if (File.Exists("conf.conf"))
                {
                    File.Copy("conf.conf", confPath);
                }
                else
                {
                    return false;
                }

            }catch(Exception e)
            {
                Logging.logError(e.ToString());   
            }
            if (File.Exists(confPath))
            {
                Console.WriteLine("File Found");
                using XmlReader reader = XmlReader.Create(confPath);

                // Scans every start element. For reader or acrobat, one more Read moves to the
                // text node, so <acrobat>DC</acrobat> sets overrideacrobat to "DC". Other elements
                // are ignored, and a later duplicate element overwrites an earlier one.
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        switch (reader.Name)
                        {
                            case "reader":
                                reader.Read();
                                overriderdr = reader.Value.Trim();
                                break;
                            case "acrobat":
                                reader.Read();
                                overrideacrobat = reader.Value.Trim();
                                break;
                        }
                    }
                }
                
                return true;
            }
            else
            {
                return false;
            }

        }


        public static string sanitizeString(string msg)
        {
            return userPathRegex.Replace(msg, @"Users\[user]\AppData");
        }
        /// <summary>
        /// Builds %TEMP%\Acrobat_Diagnostics with System, Output and Output\Task subfolders. Every
        /// path keeps a trailing separator, which callers rely on when appending names.
        /// </summary>
        public static bool setTempDir()
        {
            tempDirPath = Path.GetTempPath() + "Acrobat_Diagnostics" + Path.DirectorySeparatorChar;
            tempSystemDirPath = tempDirPath + "System" + Path.DirectorySeparatorChar;
            tempOutputDirPath = tempDirPath + "Output" + Path.DirectorySeparatorChar;
            tempTaskOutputDirPath = tempDirPath + "Output" + Path.DirectorySeparatorChar + "Task" +
                                    Path.DirectorySeparatorChar;

            Directory.CreateDirectory(tempDirPath);
            Directory.CreateDirectory(tempSystemDirPath);
            Directory.CreateDirectory(tempOutputDirPath);
            Directory.CreateDirectory(tempTaskOutputDirPath);

            // Only tempOutputDirPath gets a yyyyMMddHHmmss subfolder, so each run writes to its
            // own folder while tempTaskOutputDirPath stays directly under Output. Two runs started
            // in the same second share a folder.
            tempOutputDirPath = tempOutputDirPath + DateTime.Now.ToString("yyyyMMddHHmmss") +
                                Path.DirectorySeparatorChar;
            Directory.CreateDirectory(tempOutputDirPath);

            return true;
        }
        /// <summary>
        /// Runs on a thread-pool task and returns the destination path on success or an empty
        /// string otherwise. If the destination already exists, it is returned without rebuilding
        /// the archive.
        /// </summary>
        public async static Task<string> CreateZIP(string destinationzipfilepath)
        {
            string extractPath = string.Empty;
            return await Task.Run<string>(() =>
            {
                try
                {
                    if (File.Exists(destinationzipfilepath))
                    {
                        Logging.logInfo("Zip already exist. Skipping");
                        extractPath = destinationzipfilepath;
                    }
                    else
                    {
                        // The archive is assembled under tempDirPath\temp, outside the folder
                        // being zipped, then moved to the destination.
                        var archivePath = tempDirPath + "temp";
                        Directory.CreateDirectory(archivePath);
                        var intermediateZip = archivePath + '\\' + zipFileName;
                        zipme(tempOutputDirPath, intermediateZip);
                        if (File.Exists(intermediateZip))
                        {
                            // Moves the intermediate archive to the destination; only once it has
                            // moved is the whole temp folder removed.
                            CopyFile(intermediateZip, destinationzipfilepath, true);
                            // CopyFile swallows its errors, so the absence of the intermediate
                            // file is the only sign the move completed. If the file is still
                            // there, extractPath stays empty and the temp folder is kept.
                            if (!File.Exists(intermediateZip))
                            {
                                DeleteDirectory(archivePath, true);


                                extractPath = destinationzipfilepath;
                            }




                        }
                        else
                        {
                            Logging.logError("Zip not created");
                        }
                    }
                }
                catch (Exception e)
                {
                    log_textbox_exposewrap("Problem in compression.Please share logs manually");
                    Logging.logError(e.ToString());
                }

                return extractPath;
            });
        }
        /// <summary>
        /// Collects product, version, run-mode and machine-hash details and writes them as
        /// DetailedInfo.json in the current output folder. Any failure, including one from
        /// GetMachineHash, is logged and the file is not written.
        /// </summary>
        public static void SaveDetailedInfo()
        {
            try
            {
                var detailedInfo = new Dictionary<string, object>
                {
                    { "acrobat_product", AcrobatVersionInfo.product },
                    { "acrobat_version", AcrobatVersionInfo.version },
                    { "acrobat_versionnumber", AcrobatVersionInfo.versionNumber },
                    { "acrobat_acrobatinstallpath", AcrobatVersionInfo.installPath },
                    { "acrobat_isfeatrunning", isFeatRunning.ToString() },
                    { "diagnostics_silentapp", isSilentApp.ToString() },
                    { "diagnostics_callingcomponent", callingComponent.ToString() },
                    { "diagnostics_machineid", GetMachineHash() },
                    { "diagnostics_version", GetAssemblyVersion() }
                };

                JsonUtility.WriteLogInformation(Path.Combine(Utilityfunctions.tempOutputDirPath, "DetailedInfo.json"), detailedInfo);

            }
            catch (Exception ex)
            {
                Logging.logError("Error in capturing detailed info" + ex.Message);
            }
        }

        /// <summary>
        /// An existing zip at the target is deleted first because ZipArchiveMode.Create needs a new
        /// file. Each allowed file is stored under its path relative to sourceFolder; with source
        /// C:\out\, the file C:\out\IPMLogs\a.lic becomes IPMLogs\a.lic.
        /// </summary>
        public static void zipme(string sourceFolder, string zipFile)
        {
            if (File.Exists(zipFile))
            {
                File.Delete(zipFile);
                Logging.logInfo("deleting existing file");
            }

            // Get an array of all files that meet the criteria
            string[] allowedFiles = getAllowedFiles(sourceFolder);

            using (ZipArchive archive = ZipFile.Open(zipFile, ZipArchiveMode.Create))
            {
                foreach (string filePath in allowedFiles)
                {
                    // Calculate the relative path by removing the source folder path
                    string relativePath = filePath.Substring(sourceFolder.Length).TrimStart('\\');

                    // Add the file to the zip archive with its relative path
                    archive.CreateEntryFromFile(filePath, relativePath);
                }
            }
        }
        /// <summary>
        /// Walks sourceFolder recursively and keeps files whose lowercased extension, dot included,
        /// is in Constants.allowed_extensions. The logged skipped count is the difference between
        /// two separate enumerations of the folder.
        /// </summary>
        public static string[] getAllowedFiles(string sourceFolder)
        {
            string[] AllFiles = Directory.GetFiles(sourceFolder, "*.*", SearchOption.AllDirectories);
            string[] allowedFiles = Directory.GetFiles(sourceFolder, "*.*", SearchOption.AllDirectories)
                .Where(file => Constants.allowed_extensions.Contains(Path.GetExtension(file).ToLower()))
                .ToArray();

            var skippedFilesCount = AllFiles.Length - allowedFiles.Length;
            Logging.logInfo("Files skipped from final zip:" + skippedFilesCount);

            return allowedFiles;
        }

        public static bool IsValidEmailAddress(string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                return true;
            }

            var pattern = @"^([0-9a-zA-Z]([\+\-_\.][0-9a-zA-Z]+)*)+@(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]*\.)+[a-zA-Z0-9]{2,17})$";

            return Regex.IsMatch(email, pattern);
        }


        /// <summary>
        /// Overwrites any existing file and writes the content followed by a newline. Returns
        /// false, after logging, on any I/O failure.
        /// </summary>
        public static bool CreateFile(string filePath, string content)
        {
            try
            {
                // Create a StreamWriter to write text to the file.
                using (StreamWriter writer = new StreamWriter(filePath))
                {
                    // Write the content to the file.
                    writer.WriteLine(content);
                }

                Logging.logInfo("Text file created successfully at: " + filePath);
                return true;
            }
            catch (Exception ex)
            {
                Logging.logError("Error: " + ex.Message);
                return false;
            }
        }
        /// <summary>
        /// Puts the two values on separate lines joined by Environment.NewLine.
        /// </summary>
        public static string CreateUserDetailContent(string email, string feedback)
        {
            return $"Email: {email}{Environment.NewLine}Feedback: {feedback}";
        }


        /// <summary>
        /// Queues the form's start/stop button handler on the UI thread with BeginInvoke and
        /// returns at once.
        /// </summary>
        public static void expose_startstop_in_worker()
        {
            Delegate method_delegate = new MethodInvoker(SpikeUI_Main.MainCaller.mainCaller.bt_expose_start_stop_button);
            SpikeUI_Main.MainCaller.mainCaller.BeginInvoke(method_delegate);
        }

        /// <summary>
        /// Stores the message in log_textbox, then runs the form's handler through a blocking
        /// Invoke, so the calling thread waits until the UI thread has processed it. Messages
        /// containing "Uploading:" go to the form but are not written to the log.
        /// </summary>
        public static void log_textbox_exposewrap(string update_log)
        {
            if (!update_log.Contains("Uploading:"))
            {
                Logging.logInfo(update_log);
            }
            log_textbox = update_log;
            Delegate method_delegate = new MethodInvoker(SpikeUI_Main.MainCaller.mainCaller.txt_log_exposed);

            SpikeUI_Main.MainCaller.mainCaller.Invoke(method_delegate);
        }

        public static string GenerateNewGuid()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Queues the reset on the UI thread only while the main form is visible; otherwise nothing
        /// happens.
        /// </summary>
        public static void bt_StartStop_Reset_exposewrap()
        {
            if (SpikeUI_Main.MainCaller.mainCaller.Visible)
            {
                Delegate method_delegate = new MethodInvoker(SpikeUI_Main.MainCaller.mainCaller.bt_StartStop_Reset);
                SpikeUI_Main.MainCaller.mainCaller.BeginInvoke(method_delegate);
            }
        }

        public static void button_done_exposed_workflow()
        {
        }
        public static void maxProgressValue()
        {
        }


        /// <summary>
        /// Deletes every path gathered by fileListInCurrentWD. Repeated entries in that stack are
        /// harmless because delExistingFile skips files that no longer exist.
        /// </summary>
        public static void cleanUp()
        {
            foreach (string file in fileListInCurrentWD())
            {
                try
                {
                    delExistingFile(file);
                }
                catch (Exception ex)
                {
                    Logging.logError(ex.ToString());
                }
            }
        }
        /// <summary>
        /// Pushes each top-level file in tempDirPath whose lowercased name ends with an entry of
        /// Constants.FileFormats onto the shared fileList, then returns that same stack. A file
        /// matching two formats is pushed twice, and entries from earlier calls remain.
        /// </summary>
        public static Stack fileListInCurrentWD()
        {
            try
            {
                DirectoryInfo d = new DirectoryInfo(tempDirPath);
                foreach (var file in d.GetFiles())
                {
                    foreach (string format in Constants.FileFormats)
                    {
                        try
                        {
                            if (file.ToString().ToLower().EndsWith(format))
                            {
                                fileList.Push(tempDirPath + Path.DirectorySeparatorChar + file.ToString());
                            }
                        }
                        catch (Exception e)
                        {
                            Logging.logError(e.ToString());
                        }
                    }
                }
                return fileList;
            }
            catch (Exception ex)
            {
                Logging.logError(ex.ToString());
                return fileList;
            }
        }

        /// <summary>
        /// Sets switches by substring search on the lowercased argument string, so any occurrence
        /// counts. For example, "procdump full" selects a full dump and also sets debug_mode to 1.
        /// A procdump request without "full" selects a mini dump.
        /// </summary>
        public static void parameterizeArgs(string args)
        {
            if (args.ToLower().Contains("procdump") && args.ToLower().Contains("full"))
            {
                procdumpmini = false;
                procdumpFull = true;
            }
            else if (args.ToLower().Contains("procdump") && !args.ToLower().Contains("full"))
            {
                procdumpmini = true;
                procdumpFull = false;
            }

            if (args.ToLower().Contains("procmon"))
            {
                procmon = true;
            }

            if (args.ToLower().Contains("regInfo"))
            {
                regInfo = true;
            }

            if (args.ToLower().Contains("getdll"))
            {
                getdll = true;
            }

            if (args.ToLower().Contains("sysinfo"))
            {
                sysinfo = true;
            }

            if (args.ToLower().Contains("full"))
            {
                debug_mode = 1;
            }

            if (args.ToLower().Contains("browser"))
            {
                browser = true;
            }

            if (args.ToLower().Contains("network"))
            {
                fiddler = true;
            }

            if (args.ToLower().Contains("licenseinfo"))
            {
                licenseinfo = true;
            }
        }
        /// <summary>
        /// Refreshes paths and status flags, then derives labels by substring tests in a fixed
        /// order. A path containing both "11" and "DC" is labelled 11.0 because "11" is tested
        /// first.
        /// </summary>
        public static void versionInfo()
        {
            getAcrobatOrReaderPath();

            if (readerStatus)
            {
                if (readerPath.Contains("11"))
                {
                    rdrversion = "11.0";
                }

                else if (readerPath.Contains("10"))
                {
                    rdrversion = "10.0";
                }
                else if (readerPath.Contains("DC"))
                {
                    rdrversion = "DC";
                }
                else if (readerPath.Contains("Beta"))
                {
                    rdrversion = "Beta";
                }
                else if (readerPath.Contains("Trunk"))
                {
                    rdrversion = "Trunk";
                }

                else
                {
                    rdrversion = "-1";
                }
            }

            if (acrobatStatus)
            {
                if (acrobat.Contains("11"))
                {
                    acroversion = "11.0";
                }
                else if (acrobat.Contains("10"))
                {
                    acroversion = "10.0";
                }
                else if (acrobat.Contains("DC"))
                {
                    acroversion = "DC";
                }
                else if (acrobat.Contains("Beta"))
                {
                    acroversion = "Beta";
                }
                else if (acrobat.Contains("Trunk"))
                {
                    acroversion = "Trunk";
                }
                else
                {
                    acroversion = "-1";
                }
            }

            // A conf.conf value replaces a label only when its element was present, since an
            // absent element leaves the override null and ?? keeps the detected label. The
            // override fields are static, so a value read once keeps applying on later calls.
            if (configOverrides()){
                acroversion = overrideacrobat ?? acroversion;
                rdrversion = overriderdr ?? rdrversion;
            }
        }

        /// <summary>
        /// Updates readerPath, acrobat and their status flags from the registry, then returns the
        /// Acrobat path if present, else the Reader path, else "-1". The registry is read again for
        /// the return value rather than reusing the fields.
        /// </summary>
        public static string getAcrobatOrReaderPath()
        {
            readerPath = GetReaderPath();
            readerStatus = readerPath != null;

            acrobat = GetAcrobatPath();
            acrobatStatus = acrobat != null;

            var value = GetAcrobatPath();
            if (value != null)
            {
                return value;
            }
            value = GetReaderPath();
            return value ?? "-1";
        }

        /// <summary>
        /// Reads the default value of HKLM\Software\Microsoft\Windows\CurrentVersion\App
        /// Paths\AcroRd32.exe. The ?. chain yields null as soon as any key or the value is missing.
        /// </summary>
        public static string GetReaderPath()
        {
            return Microsoft.Win32.Registry.LocalMachine?
                .OpenSubKey(@"Software")?
                .OpenSubKey(@"Microsoft")?
                .OpenSubKey(@"Windows")?
                .OpenSubKey(@"CurrentVersion")?
                .OpenSubKey(@"App Paths")?
                .OpenSubKey(@"AcroRd32.exe")?
                .GetValue(string.Empty)?
                .ToString();

        }

        /// <summary>
        /// Same lookup as GetReaderPath, but for the Acrobat.exe entry.
        /// </summary>
        public static string GetAcrobatPath()
        {
            return Microsoft.Win32.Registry.LocalMachine?
                .OpenSubKey(@"Software")?
                .OpenSubKey(@"Microsoft")?
                .OpenSubKey(@"Windows")?
                .OpenSubKey(@"CurrentVersion")?
                .OpenSubKey(@"App Paths")?
                .OpenSubKey(@"Acrobat.exe")?
                .GetValue(string.Empty)?
                .ToString();

        }

        /// <summary>
        /// Acts on whatever key acrobatRegistryKey holds, under HKEY_CURRENT_USER. To undo
        /// brokerLogEnable it must run while that field still holds the key that method set, since
        /// getAcrobatRegistryKey and getAdobeRegistryKey overwrite it. It removes the broker log
        /// path and puts back the saved value, if there was one.
        /// </summary>
        public static void brokerLogDisable()
        {
            try
            {
                if (String.IsNullOrWhiteSpace(acrobatRegistryKey))
                {
                    return;
                }
                var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(acrobatRegistryKey, true);

                if (key != null)
                {
                    key.DeleteValue("tBrokerLogfilePath");
                    if (!String.IsNullOrWhiteSpace(userBrokerLogFilePath))
                    {
                        key.SetValue("tBrokerLogfilePath", userBrokerLogFilePath, Microsoft.Win32.RegistryValueKind.String);
                    }
                }
            }
            catch (Exception e)
            {
                Logging.logError(e.ToString());
            }
        }

        /// <summary>
        /// Runs versionInfo for its side effects, then builds SOFTWARE\Adobe\&lt;Adobe Acrobat or
        /// Acrobat Reader&gt;\&lt;version&gt;. The product part follows acrobatStatus, and the
        /// version comes from AcrobatVersionInfo rather than acroversion.
        /// </summary>
        public static string getAcrobatRegistryKey()
        {
            versionInfo();
            var acrobatOrReader = acrobatStatus ? "Adobe Acrobat" : "Acrobat Reader";
            var version = AcrobatVersionInfo.version;

            acrobatRegistryKey = $@"SOFTWARE\Adobe\{acrobatOrReader}\{version}";
            return acrobatRegistryKey;
        }

        /// <summary>
        /// Also refreshes version state through versionInfo, but always sets the fixed
        /// SOFTWARE\Adobe\Acrobat key.
        /// </summary>
        public static string getAdobeRegistryKey()
        {
            versionInfo();
            acrobatRegistryKey = @"SOFTWARE\Adobe\Acrobat";
            return acrobatRegistryKey;
        }

        /// <summary>
        /// Depends on acrobatStatus and the version labels, so versionInfo must run first. With
        /// Acrobat labelled DC, the key is Software\Adobe\Adobe Acrobat\DC\Privileged under
        /// HKEY_CURRENT_USER. Any existing broker log path is saved before being replaced with
        /// %TEMP%\AdbeAcrobatBroker.log. If the key is absent nothing is written, but brokerLogpath
        /// is still set.
        /// </summary>
        public static void brokerLogEnable()
        {
            try
            {
                var acrobatOrReader = acrobatStatus ? "Adobe Acrobat" : "Acrobat Reader";
                var version = acrobatStatus ? acroversion : rdrversion;

                acrobatRegistryKey = $@"Software\Adobe\{acrobatOrReader}\{version}\Privileged";
                var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(acrobatRegistryKey, true);
                brokerLogpath = Path.GetTempPath() + "AdbeAcrobatBroker.log";
                if (key != null)
                {
                    if (key.GetValue("tBrokerLogfilePath") != null)
                    {
                        userBrokerLogFilePath = key.GetValue("tBrokerLogfilePath").ToString();
                    }
                    key.SetValue("tBrokerLogfilePath", brokerLogpath, Microsoft.Win32.RegistryValueKind.String);
                }
            }
            catch (Exception e)
            {
                Logging.logError(e.ToString());
            }
        }

        /// <summary>
        /// Copies the broker log into the current output folder if it exists. A missing log still
        /// returns true; only a copy error returns false.
        /// </summary>
        public static bool brokerLogCopy()
        {
            try
            {
                if (File.Exists(brokerLogpath))
                {
                    var brokerFilePath = tempOutputDirPath + "AdbeAcrobatBroker.log";
                    File.Copy(brokerLogpath, brokerFilePath, true);
                }
                return true;
            }
            catch (Exception e)
            {
                Logging.logError(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// Lists the direct children of pid through a WMI Win32_Process query, growing the array
        /// one slot at a time. Because the array starts with one zero slot, a process without
        /// children yields {0}. On a query error, the IDs gathered so far are returned.
        /// </summary>
        public static int[] iterateChildren(int pid)
        {
            int[] child = new int[1];
            var x = 0;
            try
            {
                using var searcher = new ManagementObjectSearcher(
                    "Select * From Win32_Process Where ParentProcessID=" + pid);
                using var processes = searcher.Get();
                foreach (var o in processes)
                {
                    if (x >= child.Length)
                    {
                        Array.Resize(ref child, x + 1);
                    }
                    child[x] = Convert.ToInt32(o["ProcessID"]);
                    x++;
                }
            }
            catch (Exception epl)
            {
                Logging.logError(epl.ToString());
                return child;
            }
            return child;
        }

        /// <summary>
        /// Walks the tree depth first, killing every descendant before the process itself. Kill
        /// errors, such as a process that already exited, are logged. Errors from the WMI query are
        /// not caught and reach the caller.
        /// </summary>
        public static void killProcessTree(int pid)
        {
            using ManagementObjectSearcher searcher = new ManagementObjectSearcher
                ("Select * From Win32_Process Where ParentProcessID=" + pid);
            using var processes = searcher.Get();
            foreach (var o in processes)
            {
                killProcessTree(Convert.ToInt32(o["ProcessID"]));
            }
            try
            {
                var proc = Process.GetProcessById(pid);
                proc.Kill();
            }
            catch (Exception ex)
            {
                Logging.logError(ex.ToString());
            }
        }
        /// <summary>
        /// Returns every running process with that name, given without the .exe extension, and logs
        /// each ID. Returns an empty array when none are running.
        /// </summary>
        public static Process[] getProcessByName(string processName)
        {

            Process[] processes = Process.GetProcessesByName(processName);

            foreach (Process proc in processes)
            {
                Logging.logInfo("Process Name: " + proc.ProcessName + ", Process ID: " + proc.Id);
            }
            return processes;
        }

        /// <summary>
        /// Returns null when no process has that ID, which Process.GetProcessById reports as
        /// ArgumentException. Other exceptions are not caught.
        /// </summary>
        public static Process GetProcessById(int processId)
        {
            try
            {
                Process proc = Process.GetProcessById(processId);
                Logging.logInfo("Process Name: " + proc.ProcessName + ", Process ID: " + proc.Id);
                return proc;
            }
            catch (ArgumentException)
            {
                Logging.logInfo("No process with ID " + processId + " was found.");
                return null;
            }
        }

        /// <summary>
        /// Deletes the file if present. Errors are only logged, so callers never see a failure.
        /// </summary>
        public static void delExistingFile(string fileName)
        {
            try
            {
                // Check if the file exists
                if (File.Exists(fileName))
                {
                    // Delete the file
                    File.Delete(fileName);
                }
            }
            catch (Exception ex)
            {
                Logging.logInfo("An error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// Builds the LocalLow folder path from the user profile; IPMLogs reads Acrobat files from
        /// under it.
        /// </summary>
        public static string getLocalLowPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\Appdata\\LocalLow";
        }

        /// <summary>
        /// Returns true only when the rounded size from getFileSize is above
        /// Constants.MaxUploadFileSizeinMB. A missing file gives -1 and therefore false.
        /// </summary>
        public static bool CheckFileSizeExceedsMaxUpload(string destinationzipfilepath)
        {
            try
            {
                if (getFileSize(destinationzipfilepath) > Constants.MaxUploadFileSizeinMB)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                Logging.logError(ex.ToString());
                return false;
            }
        }
        /// <summary>
        /// Copies with overwrite and, when deleteSource is set, deletes the source only after the
        /// copy succeeds, which makes the call a move. Errors are logged and never thrown, so
        /// callers must check the file system for the outcome. A missing source is logged with the
        /// account name masked.
        /// </summary>
        public static void CopyFile(string sourceFile, string destinationFile, bool deleteSource)
        {
            try
            {
                // Check if the source file exists
                if (File.Exists(sourceFile))
                {
                    // If the destination file already exists, it will be overwritten
                    File.Copy(sourceFile, destinationFile, true);
                    Logging.logInfo("File copied successfully");
                    if (deleteSource)
                    {
                        // Delete the source file
                        File.Delete(sourceFile);
                        Logging.logInfo("Source file deleted successfully");
                    }
                }
                else
                {
                    sourceFile = sanitizeString(sourceFile);
                    Logging.logError("File does not exist " + sourceFile);
                }
            }
            catch (Exception ex)
            {
                Logging.logError("An error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// Counts only top-level files. A failure also returns 0, the same result as an empty
        /// folder.
        /// </summary>
        public static int GetCountOfFilesInDirectory(string directory)
        {
            try
            {
                var numberOfFiles = Directory.GetFiles(directory).Length;
                Logging.logInfo($"Number of files in the folder: {numberOfFiles}");
                return numberOfFiles;
            }
            catch (Exception ex)
            {
                Logging.logError("An error occurred: " + ex.Message);
                return 0;
            }

        }
        /// <summary>
        /// Empties sourceDirectory except for a top-level file whose name equals excludefile
        /// exactly, with case-sensitive matching. Subdirectories are removed entirely, even if they
        /// contain a file with that name. The first error stops the remaining deletions and is
        /// logged.
        /// </summary>
        public static void DeleteFiles(string sourceDirectory, string excludefile)
        {
            try
            {
                // Create an instance of DirectoryInfo for the source directory
                DirectoryInfo sourceDirInfo = new DirectoryInfo(sourceDirectory);

                // Loop through each file in the source directory
                foreach (FileInfo file in sourceDirInfo.GetFiles())
                {
                    if (!String.IsNullOrEmpty(excludefile))
                    {
                        if (file.Name != excludefile)
                        {
                            file.Delete();
                        }
                    }

                    else
                    {
                        file.Delete();
                    }

                }

                // Delete subdirectories and their contents
                foreach (DirectoryInfo subDir in sourceDirInfo.GetDirectories())
                {
                    subDir.Delete(true);
                }
            }
            catch (Exception ex)
            {
                Logging.logInfo("An error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// Errors, such as a missing folder or a non-empty folder with recursive false, are logged
        /// at info level and not thrown.
        /// </summary>
        public static void DeleteDirectory(string dir, bool recursive)
        {
            try
            {
                Directory.Delete(dir, recursive);
                Logging.logInfo("Delete directory successfull");
            }
            catch (Exception ex)
            {
                Logging.logInfo("An error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// Logs installation details and each collection switch, with the AcroLog and PDFMaker
        /// states queried live.
        /// </summary>
        public static void printConfigurations()
        {
            try
            {
                Logging.logInfo("Acrobat Info");
                Logging.logInfo("exename:" + AcrobatVersionInfo.exename);
                Logging.logInfo("installPath:" + AcrobatVersionInfo.installPath);
                Logging.logInfo("version:" + AcrobatVersionInfo.version);
                Logging.logInfo("versionNumber:" + AcrobatVersionInfo.versionNumber);
                Logging.logInfo("isAcrobatRunning:" + AcrobatVersionInfo.IsAcrobatRunning());
                Logging.logInfo("isFeatRunning:" + isFeatRunning);

                Logging.logInfo("Settings Info");
                Logging.logInfo("Licensing:" + licenseinfo);

                Logging.logInfo("AcroLog:" + acrolog + " Enabled:" + AcroMon.AcroLog.isAcrologEnabled());
                Logging.logInfo("AcroLog:" + acrolog + " Sustain Enabled:" + AcroMon.AcroLog.isSustainAcrologEnabled());

                Logging.logInfo("PDFMakerLog:" + pdfMakerLogs + " Enabled:" + AcroMon.PDFMakerLogs.isEnabled());

                Logging.logInfo("IPMLog:" + ipmLogs);
            }
            catch (Exception ex)
            {
                Logging.logInfo("An error occurred: " + ex.Message);
            }
        }
        /// <summary>
        /// Silent-run variant that logs the silent flag and configured run time instead of the
        /// collection switches.
        /// </summary>
        public static void printConfigurationsSilent()
        {
            try
            {
                Logging.logInfo("Acrobat Info");
                Logging.logInfo("exename:" + AcrobatVersionInfo.exename);
                Logging.logInfo("installPath:" + AcrobatVersionInfo.installPath);
                Logging.logInfo("version:" + AcrobatVersionInfo.version);
                Logging.logInfo("versionNumber:" + AcrobatVersionInfo.versionNumber);
                Logging.logInfo("Silent Mode:" + isSilentApp);
                Logging.logInfo("Runtime(ms):" + SpikeUI_Main.MainFormEntry.silentMaxLiveTime);
                Logging.logInfo("isFeatRunning:" + isFeatRunning);


            }
            catch (Exception ex)
            {
                Logging.logInfo("An error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// Copies files with overwrite, then, if recursive, copies each subfolder into a folder of
        /// the same name. Returns false at the first subfolder that fails, leaving files already
        /// copied in place.
        /// </summary>
        public static bool CopyDirectory(string sourceDir, string destinationDir, bool recursive)
        {
            try
            {
                // Ensure the source directory exists
                DirectoryInfo sourceDirectory = new DirectoryInfo(sourceDir);
                if (!sourceDirectory.Exists)
                {
                    Logging.logInfo("Source directory not found: " + sourceDirectory.FullName);
                    return false;
                }

                // Get the subdirectories and files in the source directory
                DirectoryInfo[] subDirs = sourceDirectory.GetDirectories();

                // Ensure the destination directory exists
                Directory.CreateDirectory(destinationDir);

                // Copy files in the source directory to the destination directory
                foreach (FileInfo file in sourceDirectory.GetFiles())
                {
                    string tempPath = Path.Combine(destinationDir, file.Name);
                    file.CopyTo(tempPath, true); // true to overwrite existing files
                }

                // Recursively copy subdirectories and their contents
                if (recursive)
                {
                    foreach (DirectoryInfo subDir in subDirs)
                    {
                        string newDestinationDir = Path.Combine(destinationDir, subDir.Name);
                        if (!CopyDirectory(subDir.FullName, newDestinationDir, true))
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logging.logError(ex.ToString());
                return false;
            }
        }

        /// <summary>
        /// Opens the output folder through Process.Start once setTempDir has set its path.
        /// </summary>
        public static void OpenOutputDirectory()
        {
            if (tempOutputDirPath != null)
            {
                Process.Start(tempOutputDirPath);
            }
        }

        /// <summary>
        /// Returns true only when Acrobat is running, acroversion is neither Trunk nor Beta, and
        /// this program's base directory lies outside Acrobat's install folder. For example,
        /// installPath C:\P\Acrobat\Acrobat.exe gives C:\P\Acrobat, and a base directory
        /// C:\P\Acrobat\Diag\ trims to C:\P\Acrobat\Diag, which starts with it, so the result is
        /// false. Errors also give false.
        /// </summary>
        public static bool IsAcrobatRestartRequired()
        {
            try
            {
                //No kill when using instrumented version 
                if (AcrobatVersionInfo.IsAcrobatRunning() && acroversion != "Trunk" && acroversion != "Beta")
                {
                    var executablePath = AppDomain.CurrentDomain.BaseDirectory;
                    var acrobatPath = Path.GetDirectoryName(AcrobatVersionInfo.installPath);
                    if (String.IsNullOrEmpty(acrobatPath))
                    {
                        Logging.logError("Acrobat path is being return null or empty");
                        return false;
                    }

                    bool isInSubdirectory = Path.GetFullPath(executablePath)
                        .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
                        .StartsWith(acrobatPath, StringComparison.OrdinalIgnoreCase);

                    Logging.logInfo("Dignostic part of installer: " + isInSubdirectory.ToString());

                    if (isInSubdirectory)
                    {
                        return false;
                    }

                    return true;
                }

                return false;
            }
            catch (Exception e)
            {

                Logging.logError(e.ToString());
                return false;
            }


        }
    }
}
