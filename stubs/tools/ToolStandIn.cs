// Stand-in for the Windows tools that the diagnostics start: one program that acts by the name it
// runs under, procmon.exe, procdump.exe, FiddlerCapSetup.exe, FiddlerCap.exe or reg.exe.
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

static class ToolStandIn
{
    static readonly string exePath = Assembly.GetEntryAssembly().Location;

    static int Main(string[] args)
    {
        switch (Path.GetFileNameWithoutExtension(exePath).ToLowerInvariant())
        {
            case "procmon": return Procmon(args);
            case "procdump": return Procdump(args);
            case "fiddlercapsetup": return FiddlerCapSetup(args);
            // FiddlerCap here only sleeps until it is killed, unlike the real FiddlerCap, which
            // captures web traffic.
            case "fiddlercap": Thread.Sleep(Timeout.Infinite); return 0;
            case "reg": return Reg(args);
            default: Console.Error.WriteLine("Unknown tool name: " + exePath); return 1;
        }
    }

    /// <summary>
    /// "/backingfile F" records the processes that start and end into F until a run with /Terminate,
    /// which asks through a flag file beside the program and waits for the recording to be written.
    /// </summary>
    static int Procmon(string[] args)
    {
        string terminateFlag = exePath + ".terminate";
        if (args.Any(a => a.Equals("/Terminate", StringComparison.OrdinalIgnoreCase)))
        {
            File.WriteAllText(terminateFlag, "");
            for (int i = 0; i < 600 && File.Exists(terminateFlag); i++)
            {
                Thread.Sleep(100);
            }
            return 0;
        }
        int index = Array.FindIndex(args, a => a.Equals("/backingfile", StringComparison.OrdinalIgnoreCase));
        if (index < 0 || index + 1 >= args.Length)
        {
            Console.Error.WriteLine("procmon: /backingfile FILE is required");
            return 1;
        }
        // This stub records only process start and exit lines as text, polled from /proc every 250
        // ms, unlike Process Monitor, which writes file, registry, network and process events into
        // a binary PML backing file.
        var events = new StringBuilder();
        var seen = Processes();
        while (!File.Exists(terminateFlag))
        {
            Thread.Sleep(250);
            var now = Processes();
            foreach (var p in now.Where(p => !seen.ContainsKey(p.Key)))
            {
                events.AppendLine(DateTime.Now.ToString("HH:mm:ss.fff") + " Process Start " + p.Key + " " + p.Value);
            }
            foreach (var p in seen.Where(p => !now.ContainsKey(p.Key)))
            {
                events.AppendLine(DateTime.Now.ToString("HH:mm:ss.fff") + " Process Exit " + p.Key + " " + p.Value);
            }
            seen = now;
        }
        File.WriteAllText(args[index + 1], events.ToString());
        File.Delete(terminateFlag);
        return 0;
    }

    static Dictionary<int, string> Processes()
    {
        var processes = new Dictionary<int, string>();
        foreach (var dir in Directory.GetDirectories("/proc"))
        {
            try
            {
                if (int.TryParse(Path.GetFileName(dir), out int pid))
                {
                    processes[pid] = File.ReadAllText(Path.Combine(dir, "comm")).Trim();
                }
            }
            catch (IOException)
            {
                // The process ended while it was being read.
            }
        }
        return processes;
    }

    /// <summary>
    /// "-accepteula -mm|-ma PID DIR" writes a dump of PID, its status and memory map, into DIR and prints its name.
    /// </summary>
    static int Procdump(string[] args)
    {
        string[] rest = args.Where(a => !a.StartsWith("-")).ToArray();
        if (rest.Length != 2 || !int.TryParse(rest[0], out int pid) || !File.Exists("/proc/" + pid + "/status"))
        {
            Console.WriteLine("Error: no process matches the given PID");
            return 1;
        }
        string name = File.ReadAllText("/proc/" + pid + "/comm").Trim();
        string dumpFile = Path.Combine(rest[1], name + "_" + pid + "_" + DateTime.Now.ToString("yyMMdd_HHmmss") + ".dmp");
        string mode = args.Contains("-ma") ? "full" : "mini";
        // The dump is plain text from /proc rather than the minidump file that procdump writes.
        File.WriteAllText(dumpFile, "Dump of process " + pid + ", mode " + mode + "\n[status]\n" + File.ReadAllText("/proc/" + pid + "/status")
            + "[maps]\n" + File.ReadAllText("/proc/" + pid + "/maps"));
        Console.WriteLine("Dump 1 written: " + dumpFile);
        return 0;
    }

    /// <summary>
    /// "/S /D=dir" installs FiddlerCap.exe into dir.
    /// </summary>
    static int FiddlerCapSetup(string[] args)
    {
        string dir = args.FirstOrDefault(a => a.StartsWith("/D="))?.Substring(3);
        if (string.IsNullOrEmpty(dir))
        {
            Console.Error.WriteLine("FiddlerCapSetup: /D=dir is required");
            return 1;
        }
        Directory.CreateDirectory(dir);
        File.Copy(exePath, Path.Combine(dir, "FiddlerCap.exe"), true);
        return 0;
    }

    /// <summary>
    /// "export KEY FILE [/y]" writes the key, with its subkeys and values, as a .reg text file.
    /// </summary>
    static int Reg(string[] args)
    {
        if (args.Length < 3 || !args[0].Equals("export", StringComparison.OrdinalIgnoreCase))
        {
            Console.Error.WriteLine("ERROR: Invalid syntax.");
            return 1;
        }
        string keyName = args[1];
        int slash = keyName.IndexOf('\\');
        string hive = slash < 0 ? keyName : keyName.Substring(0, slash);
        // Only the HKCU and HKLM roots are accepted here, where reg.exe also takes HKCR, HKU and
        // HKCC.
        RegistryKey root = hive.ToUpperInvariant() switch
        {
            "HKCU" => Registry.CurrentUser,
            "HKEY_CURRENT_USER" => Registry.CurrentUser,
            "HKLM" => Registry.LocalMachine,
            "HKEY_LOCAL_MACHINE" => Registry.LocalMachine,
            _ => null,
        };
        RegistryKey key = slash < 0 ? root : root?.OpenSubKey(keyName.Substring(slash + 1));
        if (key == null)
        {
            Console.Error.WriteLine("ERROR: The system was unable to find the specified registry key or value.");
            return 1;
        }
        var text = new StringBuilder("Windows Registry Editor Version 5.00\r\n");
        WriteKey(key, text);
        File.WriteAllText(args[2], text.ToString(), Encoding.Unicode);
        Console.WriteLine("The operation completed successfully.");
        return 0;
    }

    static void WriteKey(RegistryKey key, StringBuilder text)
    {
        text.Append("\r\n[" + key.Name + "]\r\n");
        foreach (string name in key.GetValueNames())
        {
            object value = key.GetValue(name);
            text.Append(name.Length == 0 ? "@=" : Quote(name) + "=");
            // Every value other than a 32-bit integer is written as quoted text, where reg export
            // writes binary, expandable and multi-string values in hex form.
            text.Append(value is int dword ? "dword:" + dword.ToString("x8") : Quote(value is string[] lines ? string.Join("\n", lines) : value.ToString()));
            text.Append("\r\n");
        }
        foreach (string name in key.GetSubKeyNames())
        {
            using (RegistryKey subKey = key.OpenSubKey(name))
            {
                WriteKey(subKey, text);
            }
        }
    }

    static string Quote(string text)
    {
        return "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
    }
}
