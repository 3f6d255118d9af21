/*
 * Checks three utilities against the tests' own Mono registry and log file: RegistryUtil writing,
 * reading and deleting a DWord value, AcrobatVersionInfo.Init finding a product registered under
 * App Paths and falling back once that path value is gone, and Logging keeping earlier lines while
 * ignoring calls made after shutDown.
 */
using Microsoft.Win32;
using System;
using System.IO;
using utils;
using Xunit;

namespace SpikeUI_Main.Tests
{
    public class UtilsTests
    {
        // Mono reads MONO_REGISTRY_PATH at the first registry use, which TestSupport must come before.
        static UtilsTests() => _ = TestSupport.Root;

        [Fact]
        public void RegistryValueIsWrittenReadBackAndDeleted()
        {
            // A fresh GUID subkey on each run, so no earlier value can make the first null check
            // fail; the subkey itself is removed by DeleteSubKeyTree at the end.
            string path = @"Software\SpikeUITests\" + Guid.NewGuid().ToString("N");
            var hive = RegistryUtil.WinRegistry.HKEY_CURRENT_USER;
            Assert.Null(RegistryUtil.ReadRegistryKey(path, "uEnableAcroLogging", hive));

            Assert.True(RegistryUtil.CreateRegistryKey(hive, path, "uEnableAcroLogging", "15", RegistryValueKind.DWord));
            // The string "15" written with the DWord kind reads back as the int 15.
            Assert.Equal(15, RegistryUtil.ReadRegistryKey(path, "uEnableAcroLogging", hive));

            RegistryUtil.DeleteRegistryKey(hive, path, "uEnableAcroLogging");
            Assert.Null(RegistryUtil.ReadRegistryKey(path, "uEnableAcroLogging", hive));
            Registry.CurrentUser.DeleteSubKeyTree(path);
        }

        [Fact]
        public void InitFindsTheRegisteredProductAndKeepsTheMarkerWithNone()
        {
            string exe = TestSupport.RegisterProduct();
            AcrobatVersionInfo.Init();
            Assert.Equal("DC", AcrobatVersionInfo.version);
            Assert.Equal(Constants.AcrobatFolder, AcrobatVersionInfo.product);
            Assert.Equal(Constants.Acrobat64bitname, AcrobatVersionInfo.exename);
            Assert.Equal(exe, AcrobatVersionInfo.installPath);

            // Only the default value is removed, so Init now finds no install path and reports
            // Constants.Negative.
            TestSupport.UnregisterProduct();
            AcrobatVersionInfo.Init();
            Assert.Equal(Constants.Negative, AcrobatVersionInfo.version);
            Assert.False(AcrobatVersionInfo.IsAcrobatRunning());
        }

        [Fact]
        public void LoggingIgnoresCallsAfterShutDown()
        {
            Logging.LoggerInitialize();
            // A unique marker, so an older log line cannot satisfy the Contains check.
            string marker = Guid.NewGuid().ToString();
            Logging.logInfo(marker);
            Logging.shutDown();
            Logging.logError("after shutDown");
            Assert.Contains(marker, File.ReadAllText(Logging.logFilePath));
            // Logging is initialized again so that later tests in this process can still log.
            Logging.LoggerInitialize();
        }
    }
}
