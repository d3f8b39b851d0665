// Stand-in for TestProcess.API (the Windows CE toolhelp process list, not here), compiled into
// BrameRia: lists this machine's processes with their program paths. Under Mono the program of a
// process is mono itself, so the path of the program it runs is taken from its command line.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace TestProcess.API
{
    public class ProcessInfo
    {
        public string FullPath;
    }

    public static class ProcessCE
    {
        public static ProcessInfo[] GetProcesses()
        {
            List<ProcessInfo> list = new List<ProcessInfo>();
            foreach (Process p in Process.GetProcesses())
            {
                try
                {
                    string cmdline = "/proc/" + p.Id + "/cmdline";
                    string[] args = File.Exists(cmdline) ? File.ReadAllText(cmdline).Split('\0') : new string[] { p.MainModule.FileName };
                    string path = args[0];
                    if (Path.GetFileName(path).StartsWith("mono"))
                        path = Array.Find(args, a => a != args[0] && a.Length > 0 && a[0] != '-') ?? path;
                    list.Add(new ProcessInfo { FullPath = path });
                }
                catch (Exception) { } // a process that ended or that may not be read
            }
            return list.ToArray();
        }
    }
}
