using System;
using System.Diagnostics;
using System.Management;
using Belrera.Common;

namespace Belrera.DMSIntegration.Core {
  /// <summary>
  /// Encapsulates a <see cref="Process"/> of an external DMS Application. Once you have access to a DMS,
  /// inquiries or transfers can be made to the DMS from Microcat using their standard interface.
  /// </summary>
  public class ApplicationInfo {
    private string _commandLineArg = null;

    private ApplicationInfo() { }
    /// <summary>
    /// Returns null for a null process, or when reading its properties throws, for example when the
    /// process has exited or access to MainModule is denied.
    /// </summary>
    internal static ApplicationInfo Create(Process process) {
      if (process == null) {
        return null;
      }
      try {
        return new ApplicationInfo {
          ProcessId = process.Id,
          WindowName = process.MainWindowTitle,
          ApplicationPath = process.MainModule.FileName
        };
      } catch {
        return null;
      }
    }

    public int ProcessId { get; private set; }
    public string WindowName { get; private set; }
    public string ApplicationPath { get; private set; }
    /// <summary>
    /// Looked up once and cached. A failed lookup caches the empty string, which is not null, so it
    /// is not retried.
    /// </summary>
    public string CommandLineArgs {
      get {
        if (_commandLineArg == null && ApplicationPath != null) {
          _commandLineArg = extractArguments(getCommandLine(this.ProcessId), ApplicationPath);
        }
        return _commandLineArg;
      }
    }

    private string getCommandLine(int processId) {
      string commandLine = string.Empty;
      if (processId > 0) {
        try {
          SelectQuery query = new SelectQuery("SELECT CommandLine FROM Win32_Process WHERE ProcessId = " + processId.ToString());
          ManagementObjectSearcher searcher = new ManagementObjectSearcher(new ManagementScope(@"\\.\root\CIMV2"), query);
          ManagementObjectCollection moc = searcher.Get();
          // Only a single match for the id is trusted. A null CommandLine, as when access is
          // denied, becomes empty.
          if (moc.Count == 1) {
            foreach (ManagementObject o in moc) {
              commandLine = o["CommandLine"] as string;
              if (commandLine != null) {
                break;
              } else {
                commandLine = string.Empty;
              }
            }
          }
        } catch (Exception ex) {
          Log.Error.Exception("Exception occured extracting command line args from WMI", ex);          
        }
      }
      return commandLine;
    }
    
    /// <summary>
    /// The executable is stripped only when it appears quoted and followed by a space. For example,
    /// "\"C:\\Dms\\dms.exe\" /u x" gives "/u x". An unquoted path, or no arguments, gives empty.
    /// </summary>
    private string extractArguments(string commandLine, string applicationPath) {
      string applicationFileName = "\"" + applicationPath + "\" ";
      if (applicationPath == null || commandLine == null || !commandLine.Contains(applicationFileName)) {
        return string.Empty;
      }
      return commandLine.Replace(applicationFileName, string.Empty);
    }
  }
}
