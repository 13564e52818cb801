/*
 * Watches a folder for files that match a name pattern and hands each file's bytes to FileReceived
 * subscribers. A Created or Changed event reads the whole file under exclusive access, deletes it,
 * and dispatches the bytes on a thread-pool task; a lock on the instance serializes the events.
 * Handlers run most recently subscribed first until one sets Handled. Enable and ForceCleanUp
 * switch the watcher on and off through an interlocked flag, and Disable only switches it off when
 * no subscribers remain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belrera.DMSIntegration.Common;

namespace Belrera.Common
{
	public class DmsFileWatcher
	{
		const int waitExclusiveAccessTimeout = 5;
		const int deleteAccessTimeout = 5;

		private readonly FileSystemWatcher fileSystemWatcher;
		private int _enabled;

		public event EventHandler<DmsFileMessageEventArg> FileReceived;

		public DmsFileWatcher(string importFolderLocation, string importFileName)
		{
			fileSystemWatcher = new FileSystemWatcher(importFolderLocation, importFileName);
		}

		public void Enable()
		{
			// Only the call that moves the flag from 0 to 1 attaches the handlers, so repeated
			// Enable calls don't subscribe twice.
			if (Interlocked.CompareExchange(ref _enabled, 1, 0) == 0)
			{
				fileSystemWatcher.Changed += fileSystemWatcher_Changed;
				fileSystemWatcher.Created += fileSystemWatcher_Changed;
				fileSystemWatcher.EnableRaisingEvents = true;
				Log.Info.Write("Enabled.");
			}
		}

		public void Disable()
		{
			var events = GetFileReceivedHandlers();
			if (events?.Any() != true)
			{
				ForceCleanUp();
			}
		}

		public void ForceCleanUp()
		{
			if (Interlocked.CompareExchange(ref _enabled, 0, 1) == 1)
			{
				fileSystemWatcher.EnableRaisingEvents = false;
				fileSystemWatcher.Changed -= fileSystemWatcher_Changed;
				fileSystemWatcher.Created -= fileSystemWatcher_Changed;
				Log.Info.Write("Disabled.");
			}
		}

		public bool IsEnabled => _enabled != 0;

		private void fileSystemWatcher_Changed(object sender, FileSystemEventArgs e)
		{
			// One write can raise both Created and Changed. Because the first event deletes the
			// file inside this lock, the second returns at the File.Exists check.
			lock (this)
			{
				try
				{
					var filePath = e.FullPath;
					this.receiveFile(filePath);
				}
				catch (Exception ex)
				{
					Log.Error.Exception(ex);
				}
			}
		}

		private void receiveFile(string filePath)
		{
			Log.Debug.Write($"{GetHashCode():X8} File read started. ({filePath})");
			if (!File.Exists(filePath))
				return;

			var fileInfo = new FileInfo(filePath);
			// An empty file, such as one created but not yet written, is left in place for a later
			// Changed event.
			if (fileInfo.Length == 0)
				return;

			var result = this.readFile(filePath);
			// The file is deleted even when the read failed. If deletion still fails after
			// deleteAccessTimeout seconds, the exception propagates and is logged by the caller,
			// and nothing is dispatched.
			this.deleteFile(filePath);
			if (result != null)
			{
				Task.Run(() =>
				{
					processMessage(result);
				});
			}
			else
			{
				Log.Info.Write("File read failed, no file: " + filePath);
			}
		}

		private IEnumerable<EventHandler<DmsFileMessageEventArg>> GetFileReceivedHandlers()
		{
			var events = FileReceived;
			return events?.GetInvocationList()
						  .OfType<EventHandler<DmsFileMessageEventArg>>()
						  .Where(item => item != null)
						  .Reverse();
		}

		private void processMessage(byte[] result)
		{
			var events = GetFileReceivedHandlers();
			if (events == null)
				return;

			var eventArg = new DmsFileMessageEventArg(result);
			foreach (var handler in events)
			{
				try
				{
					handler(this, eventArg);
				}
				catch (Exception e)
				{
					Log.Info.Write("Error when processing DMS file: " + e.Message);
				}

				if (eventArg.Handled)
					break;
			}
		}

		byte[] readFile(string filePath)
		{
			Exception exception = null;
			byte[] result = null;

			var time = DateTime.Now.AddSeconds(waitExclusiveAccessTimeout);
			while (DateTime.Now < time)
			{
				try
				{
					if (File.Exists(filePath))
					{
						// FileShare.None fails while a writer still holds the file open, so the
						// loop retries every 50 ms until the timeout.
						using (FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
						{
							result = new byte[stream.Length];
							int offset = 0, count;
							while (offset < result.Length && (count = stream.Read(result, offset, result.Length - offset)) > 0)
								offset += count;
							break;
						}
					}
					// A file that has vanished returns null at once, without retrying.
					return null;
				}
				catch (Exception ex)
				{
					exception = ex;
					Thread.Sleep(50);
				}
			}

			if (result == null)
				Log.Error.Write("Read exception: " + exception?.ToString());

			return result;
		}

		void deleteFile(string filePath)
		{
			Exception exception = null;
			var time = DateTime.Now.AddSeconds(deleteAccessTimeout);
			while (DateTime.Now < time)
			{
				try
				{
					File.Delete(filePath);
					exception = null;
				}
				catch (Exception ex)
				{
					exception = ex;
					Thread.Sleep(50);
					continue;
				}
				break;
			}

			if (exception != null)
			{
				Log.Info.Write("Cannot delete file: " + exception.Message);
				throw exception;
			}
		}
	}
}
