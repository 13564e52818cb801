using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Belrera.Common;

namespace Belrera.DMSIntegration.Core
{
    public static class ApplicationEnumerator
    {
        private delegate bool EnumThreadDelegate(IntPtr hWnd, IntPtr lParam);

        private static class NativeMethods
        {
            [DllImport("user32.dll")]
            public static extern bool EnumThreadWindows(uint dwThreadId, EnumThreadDelegate lpfn, IntPtr lParam);

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

            [DllImport("user32.dll", CharSet = CharSet.Auto)]
            public static extern int InternalGetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);
        }

        /// <summary>
        /// Returns a deferred query. The try/catch only covers building it, so exceptions thrown by
        /// criteria surface while the caller enumerates. Worker count is twice the core count (8
        /// cores gives 16). PLINQ rejects more than 512, so it throws on machines with over 256
        /// cores. NotBuffered yields matches as soon as they are found, in no fixed order. A null
        /// criteria returns every item.
        /// </summary>
        public static ParallelQuery<T> Filter<T>(this IEnumerable<T> processes, Func<T, bool> criteria)
        {
            Log.Trace.Write("Start creating process parallel enumerator...");

            try
            {
                ParallelQuery<T> parallelProcesses = processes.AsParallel()
                    .WithExecutionMode(ParallelExecutionMode.ForceParallelism)
                    .WithDegreeOfParallelism(Environment.ProcessorCount * 2)
                    .WithMergeOptions(ParallelMergeOptions.NotBuffered);//NOTE: ParallelMergeOptions.NotBuffered brings fastest result

                if (criteria != null)
                    parallelProcesses = parallelProcesses.Where(criteria);

                return parallelProcesses;
            }
            catch(Exception ex)
            {
                Log.Error.Write("Error occorred when creating process parallel enumerator:\r\n$" + ex.ToString());
                throw;
            }
            finally
            {
                Log.Trace.Write("End creating process parallel enumerator.");
            }
        }

        /// <summary>
        /// Turns a (thread, window handle, title) predicate into a per-thread test. It walks the
        /// thread's top-level windows and stops at the first match. Titles longer than 255
        /// characters are cut, because the buffer also holds the terminator.
        /// </summary>
        public static Func<ProcessAndThread, bool> ByTitle(this Func<ProcessAndThread, IntPtr, string, bool> criteria)
        {
            return processAndThread =>
            {
                int found = 0;

                // EnumThreadWindows stops when the callback returns false, so a match ends the
                // walk.
                EnumThreadDelegate enumThreadDelegate = (hWnd, lParam) =>
                {
                    if (hWnd == IntPtr.Zero)
                        return false;

                    var buff = new StringBuilder(256);
                    // InternalGetWindowText does not send a message to the window, so a hung
                    // window cannot block the check.
                    NativeMethods.InternalGetWindowText(hWnd, buff, buff.Capacity);
                    var isFound = criteria(processAndThread, hWnd, buff.ToString());

                    if (isFound)
                        found = 1;

                    return !isFound;
                };

                NativeMethods.EnumThreadWindows((uint)processAndThread.ProcessThread.Id, enumThreadDelegate, IntPtr.Zero);

                // found is written inside the native callback, and the barrier keeps this read
                // from using a stale value.
                Thread.MemoryBarrier();
                return found > 0;
            };
        }

        /// <summary>
        /// ApplicationInfo.Create returning null drops that process. An input that is already a
        /// ParallelQuery, such as the output of Filter, keeps its own parallel settings.
        /// </summary>
        public static ParallelQuery<ApplicationInfo> ConvertToApplicationInfos(this IEnumerable<Process> processes)
        {
            Log.Trace.Write("Start creating process parallel enumerator...");

            try
            {
                ParallelQuery<Process> parallelProcesses = processes as ParallelQuery<Process>;

                if (parallelProcesses == null)
                {
                    parallelProcesses = processes.AsParallel()
                        .WithExecutionMode(ParallelExecutionMode.ForceParallelism)
                        .WithDegreeOfParallelism(Environment.ProcessorCount * 2)
                        .WithMergeOptions(ParallelMergeOptions.NotBuffered);//NOTE: ParallelMergeOptions.NotBuffered brings fastest result
                }

                return parallelProcesses.Select(process => ApplicationInfo.Create(process))
                    .Where(info => info != null);
            }
            catch (Exception ex)
            {
                Log.Error.Write("Error occorred when creating process parallel enumerator:\r\n$" + ex.ToString());
                throw;
            }
            finally
            {
                Log.Trace.Write("End creating process parallel enumerator.");
            }
        }
    }
}
