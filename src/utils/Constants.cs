/*
 * Gathers the program's fixed values in one place: log, status and dialog texts, button labels,
 * file and folder names, external tool arguments, registry names, file lists, the upload endpoint
 * and size limit, and the command-line switches. Every entry is a compile-time constant except the
 * four static arrays, which are created once when the class is first used.
 */
namespace utils
{
    internal static class Constants
    {
        /// <summary>
        /// Has no leading dot, unlike the entries in the extension arrays further down.
        /// </summary>
        public const string genericFileFormat = "lic";
        public const string InstallLogFile = "installLog.csv";
        public const string UserInfoLogFile = "UserEmailFeedback.json";
        public const string DetailedInfoLogFile = "DetailedInfo.json";
        public const string DebugOutputLogFile = "AcrobatDiagnosticsDebugOutput.log";
        /// <summary>
        /// Win32_Product here and Win32_OperatingSystem below are WMI class names. Enumerating
        /// Win32_Product is known to be slow, which fits the warning in LogGettingSWList.
        /// </summary>
        public const string Win32Product = "Win32_Product";
        public const string LogGettingSWList = "Getting list of installed software, this may take some time...";
        public const string LogSWListCollected = "List of installed software collected.";
        public const string Name = "name";
        public const string Version = "version";
        public const string NullPointer = "null pointer detected";
        public const string FetchRegInfo = "Fetching acrobat registry information.";
        public const string ErrorFileCreation = "something went bad with file creation, Please check whether the filepath you attempt to write is accessible and writeable";
        public const string UnknownException = "Unknown exception, the call for system info might fail";
        public const string LogComputerInfo = "Creating new computer information log...";
        public const string ComputerInfoFile = "computerInfoLog.csv";
        public const string Win32OS = "Win32_OperatingSystem";
        public const string SerialNumber = "serialnumber";
        public const string LicensingLogFolder = "LicensingLogs";
        public const string LogCopyLicenses = "Copying license files...";
        public const string AcroNGLLogFile = "acroNGLLog.txt";
        public const string DistNGLLogFile = "distNGLLog.txt";
        public const string BrokerLogFile = "AdbeAcrobatBroker.log";
        public const string NGL = "NGL";
        public const string Acrobat_sbx = "acrobat_sbx";
        public const string Acrocef_low = "acrocef_low";
        public const string ConfigFile = "conf.conf";
        public const string Reader = "reader";
        public const string ReaderFolder = "Reader";
        public const string ReaderCheckboxText = "Reader 32-bit";
        /// <summary>
        /// Lower-case executable names without .exe, the form Process.GetProcessesByName expects;
        /// Acrobat32bitname further down is the 32-bit counterpart.
        /// </summary>
        public const string Acrobat64bitname = "acrobat";
        public const string AcrobatFolder = "Acrobat";
        public const string AcrobatCheckBoxText = "Acrobat/Reader 64-bit";
        public const string FileFound = "File Found";
        /// <summary>
        /// Plain folder names with no path separator, so any code joining them into paths has to
        /// add its own.
        /// </summary>
        public const string AcroMonFolder = "Acrobat_Diagnostics";
        public const string SystemFolder = "System";
        public const string OutputFolder = "Output";
        public const string TaskFolder = "Task";
        /// <summary>
        /// Custom date-time format that uses hyphens in place of colons and slashes, so the result
        /// contains none of the characters Windows forbids in file names. Here h is the hour on a
        /// 12-hour clock without a leading zero, and tt is the culture's AM or PM designator.
        /// </summary>
        public const string DateTimeFormat = "MM-dd-yyyy h-mm-ss tt";
        public const string Acrobat32bitname = "acrord32";
        public const string Negative = "-1";
        public const string LogDownLoadingProcMon = "Downloading and launching process monitor...";
        public const string LogDownLoadingFiddler = "Downloading FiddlerCap...";
        public const string LogLaunchingFiddler = "Launching FiddlerCap...";
        public const string LogFiddlerExists = "FiddlerCap already exists...";
        public const string LogGettingInstalledApps = "Getting list of installed applications...";
        public const string LogBroker = "Enabling broker logs...";
        public const string IExplorer = "iexplore";
        public const string IExplorerFile = "iexplore.exe";
        public const string LogLaunchReader = "Trying to launch Adobe Reader...";
        public const string LogReaderLaunched = "Adobe launched, trying to attach the debugger...";
        public const string Procdump = "procdump";
        public const string ProcdumpFolder = "Procdump";
        public const string Sysinfo = "sysinfo";
        public const string Getdll = "getdll";
        public const string ProcdumpThread = "procdumpThread";
        public const string ReaderThread = "ReaderThread";
        public const string ProcessingStatus = "Processing. please wait...";
        public const string LogStopMonButton = "Please reproduce the steps that led to the issue and then select Stop diagnostics";
        public const string LogQuitAcrobat = "Quitting";
        public const string LogExitProcmon = "Closing process monitor. This may take some time...";
        public const string DisableBroker = "Disabled broker log";
        public const string LogProductNotInstalled = "Acrobat not installed, please install and then re-run application...";
        public const string FinalCommentLoggingComplete = "Logging complete.";
        /// <summary>
        /// CreatingZip and CreatingZipFailed have the same wording as messages SilentApp writes as
        /// literals, so changing the text here does not change those messages.
        /// </summary>
        public const string CreatingZip = "Data compression in progress. Please wait for a few minutes";
        public const string CreatingZipdone = "Zip created sucessfully";
        public const string CreatingZipFailed = "Problem in compression.Please share logs manually";

        public const string ButtonStartMonitor = "Start diagnostics";

        public const string Uploading = "Uploading";
        public const string AutoDetect = " (Detected)";

        public const string ButtonStart = "Collect Logs";
        public const string ButtonClose = "Close";
        public const string ButtonUpload = "Share logs";
        public const string ButtonStopUpload = "Stop upload";
        public const string Procmon = "procmon";
        public const string RegInfo = "regInfo";
        public const string Full = "full";
        public const string Licenseinfo = "licenseinfo";
        public const string Network = "network";
        public const string EnterUrl = "<enter url>";
        public const string LogEnterUrl = "Please Enter URL of the PDF";
        public const string LogStopMonitor = "Stop diagnostics";
        public const string LogStop = "Stop";
        public const string LogInitialize = "Initializing...";
        public const string LogInvalidState = "Invalid State";
        public const string Browser = "browser";
        /// <summary>
        /// Ends with a slash, so appending a file name such as procmon.exe gives a full download
        /// address.
        /// </summary>
        public const string DownloadsysinternalDomain = "https://live.sysinternals.com/";
        public const string AmonpmcFile = "Amon.pmc";
        public const string ProcMonLogFile = "ProcMonLog.pml";
        public const string LogProcmonNotInitialized = "Procmon did not initialize";
        public const string ProcmonExeFile = "procmon.exe";
        public const string ProcdumpExeFile = "procdump.exe";
        public const string CreateProcdump = "Please wait. Generating Acrobat dumps";
        public const string QuestionDownloadProcmonCaption = "Download Process Monitor";
        public const string QuestionDownloadProcmon = "Do you want to download and run Process Monitor? It helps diagnose system issues.";
        public const string QuestionDownloadProcdump = "Do you want to download process dump(Procdump) and run it?";
        public const string ProcmonDirtyExistMessage = "Procmon did not exit timely. Procmon file maybe corrupt";

        public const string QuestionDownloadFidler = "Do you want to download FiddlerCap and run it?";
        public const string FailedDownloadFidler = "Unable to download FiddlerCap. Continuing without network logs.";
        public const string QuestionRunFidler = "FiddlerCap already exists. Do you want to run it?";
        public const string QuestionUndetectedFlavour = "Unable to detect Acrobat. Do you still want to continue?";
        public const string Question = "Question";
        public const string Alert = "Alert";
        public const string ExecptionSourceDirNotFound = "Source directory not found:";
        public const string FiddlerCapSetupExe = "FiddlerCapSetup.exe";
        public const string FiddlerCaplogPml = "FiddlerCaplog.pml";
        public const string FiddlerCap = "FiddlerCap";
        public const string FiddlerCapExe = "FiddlerCap.exe";
        public const string ProcdumpDll = "procdump.dll";
        /// <summary>
        /// Command lines for procmon.exe that accept the EULA and run quietly and minimized. Each
        /// ends with /backingfile plus a space so a capture file path can be appended directly. The
        /// first loads the Amon.pmc configuration, and the second captures with no filter.
        /// </summary>
        public const string ProcAmonArguments = " /AcceptEula  /Quiet /LoadConfig Amon.pmc /Minimized /backingfile ";
        public const string ProcArguments = " /AcceptEula  /NoFilter /Quiet  /Minimized /backingfile ";
        /// <summary>
        /// Segments of the registry path Software\Microsoft\Windows\CurrentVersion\App Paths, under
        /// which Windows records where programs such as AcroRd32.exe and Acrobat.exe are installed.
        /// </summary>
        public const string Software = "Software";
        public const string Microsoft = "Microsoft";
        public const string Windows = "Windows";
        public const string CurrentVersion = "CurrentVersion";
        public const string AppPaths = "App Paths";
        public const string AcroRd32Exe = "AcroRd32.exe";
        public const string AcrobatExe = "Acrobat.exe";

        public const string RegistryFolder = "Registries";
        public const string AcroLogFolder = "AcroLog";
        public const string AcroLogRegistryName = "uEnableAcroLogging";
        public const string SustainAcroLogRegistryName = "bSustainAcroLogging";
        public const string LogCopyAcroLog = "Copying AcroLog files...";
        public const string AcroLogInfo = "acrologinfo";
        public const string AcroLog = "AcroLog";
        public const string UserFilesFolder = "UserFiles";
        public const int MaxTotalFilesSize = 10;

        public const string PDFMakerOutputFolder = "PDFMakerLogs";
        public const string PDFMakerRegistryName = "PDFMLogLevel";
        public const string PDFMakerRegistryNameforLogPath = "PDFMLogPath";
        public const string PDFMakerLog = "Copying PDFMaker files...";

        public const string IPMOutputFolder = "IPMLogs";
        public const string IPMMakerLog = "Copying IPM files...";

        public const string DumpsOutputFolder = "Dumps";

        /// <summary>
        /// Every entry is lower case with a leading dot, so any comparison against this list has to
        /// normalise the candidate extension the same way.
        /// </summary>
        public static string[] allowed_extensions = { ".pml", ".dmp", ".zip", ".log", ".csv", ".plist", ".xml", ".reg", ".ngllogcontrolconfig", ".txt", ".bat", ".lic", ".tmp", ".json", ".png", ".jpg", ".jpeg", ".pdf", ".docx", ".doc", ".xlsx", ".xls" };
        /// <summary>
        /// Includes .dllinfo, .exe, .pmc and .conf, which the list above lacks, and reginfo, which
        /// has no leading dot.
        /// </summary>
        public static string[] FileFormats = { ".dmp", ".csv", "reginfo", ".dllinfo", ".log", ".pml", ".exe", ".reg", ".pmc", ".conf" };
        /// <summary>
        /// Full PDFMaker log file names; the IPM names below carry no extension.
        /// </summary>
        public static string[] PDFMakerLogFiles = { "PDFMWord.log", "PDFMPowerPoint.log", "PDFMExcel.log", "PDFMEngine.log" };
        public static string[] IPMLogFiles = { "Exchange-ProMessages", "ReaderMessages" };        

        /// <summary>
        /// Default upload endpoint; UploadCall uses it only when the UPLOAD_URL environment
        /// variable is not set.
        /// </summary>
        public const string UploadUrl = "https://logs.example/cr-apip-7.0.0/win/log";
        /// <summary>
        /// The embedded \r\n sequences place the reference ID on its own line after a blank line.
        /// </summary>
        public const string UploadLogSucess = "The log files were sent successfully.Thanks for your support.\r\n \r\nUse the below Log ID for your reference:";
        /// <summary>
        /// UploadErrorMsg and UploadGenericForInternalError hold the same wording that
        /// UploadCall.CallApiWithFile hard-codes, and UploadErrorMsg413 matches a literal that
        /// SilentApp logs, so editing these constants does not change those messages.
        /// </summary>
        public const string UploadErrorMsg = "Please ensure you have access to the internet";
        public const string UploadGenericForInternalError = "Error sharing logs";
        public const string UploadErrorMsg500 = "Problem connecting to server";
        public const string UploadErrorMsg413 = "Logs Size is large";
        public const string UploadErrorUserCancelled = "Upload cancelled";
        public const string UploadErrorMsgGeneralHyperlinkText = "view the logs";
        public const string UploadErrorMsgGeneral = "You can view the logs and reach out to us at ";
        public const string SupportEmail = "help@support.example";

        public const string StandaloneLogSucess = "Logs generated successfully.";
        public const int MaxUploadFileSizeinMB = 400;

        public const string AcrobatRestartTitle = "Acrobat restart required";
        public const string AcrobatRestartMessage = "We suggest restarting Acrobat immediately to gather detailed logs and then perform the problematic steps.";

        /// <summary>
        /// Switch strings keep their leading slash because ParseArguments stores keys that way, so
        /// they work directly with the case-insensitive Parameters map: /task_minidump=4321 is
        /// found under CommandLineTaskMiniDump with value 4321. ParseArguments also sets flags for
        /// /silent, /featisrunning and /task_minidump, matching them as substrings through literals
        /// rather than through these constants.
        /// </summary>
        public const string CommandLineFullDump = "/fulldump";
        public const string CommandLineTaskMiniDump = "/task_minidump";
        public const string CommandLineUpload = "/upload";
        public const string CommandLineSilent = "/silent";
        public const string CommandFeatIsRunning = "/featisrunning";
        /// <summary>
        /// /component accepts cef, pnt and hng in any case. /track and /product are compared with
        /// the detected version and product, and /upload must be present for the hng workflow.
        /// </summary>
        public const string CommandLineComponent = "/component";
        public const string CommandLineProduct = "/product";
        public const string CommandLineTrack = "/track";
    }
}
