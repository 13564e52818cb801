using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Belrera.Common
{
	/// <summary>
	/// One running copy of a program per user. The first start holds a lock on a file named after the
	/// program's assembly Guid (a named mutex is not shared between processes under Mono); a later
	/// start finds it locked, asks the first to show itself and ends. The request is the broadcast
	/// window message WM_SHOWFIRSTINSTANCE, or, where there are no window messages (Mono), a signal
	/// file the later start creates and the first start watches for and deletes.
	/// </summary>
	public static class SingleInstance
	{
		private const int HWND_BROADCAST = 0xffff;
		private static FileStream lockFile;
		private static FileSystemWatcher signalWatcher;

		/// <summary>
		/// -1 where the message can't be registered: no message then carries it.
		/// </summary>
		public static readonly int WM_SHOWFIRSTINSTANCE = registerMessage();

		private static string FilePath(string extension)
		{
			return Path.Combine(Path.GetTempPath(), ProgramInfo.AssemblyGuid + extension);
		}

		/// <summary>
		/// True for the first start; showFirstInstance then runs, on a pool thread, once for each later
		/// start that signals through the file.
		/// </summary>
		public static bool Start(Action showFirstInstance)
		{
			try
			{
				lockFile = new FileStream(FilePath(".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
				lockFile.Lock(0, 1);
			}
			catch (IOException)
			{
				return false;
			}
			File.Delete(FilePath(".signal"));
			signalWatcher = new FileSystemWatcher(Path.GetTempPath(), Path.GetFileName(FilePath(".signal")));
			signalWatcher.Created += (sender, e) =>
			{
				File.Delete(e.FullPath);
				showFirstInstance();
			};
			signalWatcher.EnableRaisingEvents = true;
			return true;
		}

		public static void ShowFirstInstance()
		{
			try
			{
				PostMessage((IntPtr)HWND_BROADCAST, WM_SHOWFIRSTINSTANCE, IntPtr.Zero, IntPtr.Zero);
			}
			catch (Exception ex) when (ex is EntryPointNotFoundException || ex is DllNotFoundException)
			{
				File.WriteAllText(FilePath(".signal"), "");
			}
		}

		public static void Stop()
		{
			signalWatcher.Dispose();
			lockFile.Dispose();
		}

		private static int registerMessage()
		{
			try
			{
				return RegisterWindowMessage("WM_SHOWFIRSTINSTANCE|" + ProgramInfo.AssemblyGuid);
			}
			catch (Exception)
			{
				// No user32 (Mono), or no program assembly to name it after (a test host).
				return -1;
			}
		}

		[DllImport("user32")]
		private static extern int RegisterWindowMessage(string message);

		[DllImport("user32")]
		private static extern bool PostMessage(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam);
	}
}
