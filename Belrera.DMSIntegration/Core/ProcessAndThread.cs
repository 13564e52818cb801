using System.Diagnostics;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// Pairs a process with one of its threads, so a per-thread window check such as ByTitle can
    /// still reach the owning process.
    /// </summary>
    public class ProcessAndThread
    {
        public ProcessAndThread(Process process, ProcessThread processThread)
        {
            Process = process;
            ProcessThread = processThread;
        }

        public Process Process { get; private set; }
        public ProcessThread ProcessThread { get; private set; }
    }
}
