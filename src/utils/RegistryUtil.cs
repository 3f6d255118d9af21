/*
 * Wraps Microsoft.Win32 registry calls by key path and value name. Each call opens the base key of
 * the chosen hive in the default registry view. The enum offers only the current-user hive and
 * casts straight to RegistryHive.
 */
using Microsoft.Win32;

namespace utils
{
    /// <summary>
    /// Reads, writes and deletes single registry values under a hive.
    /// </summary>
    public static class RegistryUtil
    {
        public enum WinRegistry
        {
            HKEY_CURRENT_USER = RegistryHive.CurrentUser,
        }

        private static RegistryKey Root(WinRegistry hive)
        {
            return RegistryKey.OpenBaseKey((RegistryHive)hive, RegistryView.Default);
        }

        public static object ReadRegistryKey(string path, string name, WinRegistry hive)
        {
            // A missing subkey makes OpenSubKey return null, so the result is null, as it also is
            // for a missing value.
            using (var key = Root(hive).OpenSubKey(path))
            {
                return key?.GetValue(name);
            }
        }

        /// <summary>
        /// A DWord value comes as its decimal text.
        /// </summary>
        public static bool CreateRegistryKey(WinRegistry hive, string path, string name, string value, RegistryValueKind kind)
        {
            using (var key = Root(hive).CreateSubKey(path))
            {
                // CreateSubKey opens the key when it already exists; for a DWord, text such as "1"
                // is stored as the integer 1, and non-numeric text makes int.Parse throw before
                // anything is written.
                key.SetValue(name, kind == RegistryValueKind.DWord ? (object)int.Parse(value) : value, kind);
                return true;
            }
        }

        public static void DeleteRegistryKey(WinRegistry hive, string path, string name)
        {
            using (var key = Root(hive).OpenSubKey(path, true))
            {
                // A missing key or a missing value is ignored, the latter through
                // throwOnMissingValue set to false.
                key?.DeleteValue(name, false);
            }
        }
    }
}
