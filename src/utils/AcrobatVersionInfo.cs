/*
 * Init asks Utilityfunctions.versionInfo to detect the installs, then copies either the full
 * product's or the reader's values into these shared static fields, depending on acrobatStatus.
 * IsAcrobatRunning looks up processes by exename, so Init must run before it.
 */
namespace utils
{
    /// <summary>
    /// The detected product: the full product is preferred over the reader, and with neither
    /// registered version keeps the "-1" marker.
    /// </summary>
    public static class AcrobatVersionInfo
    {
        public static string version;
        public static string product;
        public static string exename;
        public static string installPath;
        public static string versionNumber;

        public static void Init()
        {
            // This has to come first, because it sets acrobatStatus and the version and path
            // values read below.
            Utilityfunctions.versionInfo();
            bool isAcrobat = Utilityfunctions.acrobatStatus;
            version = isAcrobat ? Utilityfunctions.acroversion : Utilityfunctions.rdrversion;
            product = isAcrobat ? Constants.AcrobatFolder : Constants.ReaderFolder;
            exename = isAcrobat ? Constants.Acrobat64bitname : Constants.Acrobat32bitname;
            installPath = isAcrobat ? Utilityfunctions.acrobat : Utilityfunctions.readerPath;
            versionNumber = Utilityfunctions.GetFileVersion(installPath);
        }

        public static bool IsAcrobatRunning()
        {
            // Returns true when at least one process named exename is found.
            return Utilityfunctions.getProcessByName(exename).Length > 0;
        }
    }
}
