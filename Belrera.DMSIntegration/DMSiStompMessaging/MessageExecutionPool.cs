/*
 * Runs queued processors on the thread pool in per-client lanes, so messages with the same
 * FromClientId run one at a time in arrival order while different clients run in parallel. Queue
 * finds or adds the client's lane in a concurrent dictionary, reusing idle lanes from a bag, and
 * only the call that adds a lane starts a worker for it. The worker drains the lane and then
 * switches it to a Removing state that blocks new enqueues. It then takes the lane out of the
 * dictionary, drains any last messages and returns the lane to the bag.
 */
using Belrera.DMSIntegration.DMSiStompMessaging.Processor;
using System;
using System.Collections.Concurrent;
using System.Threading;
using Belrera.Common;

namespace Belrera.DMSIntegration.DMSiStompMessaging
{
    public class MessageExecutionPool
    {
        public string Name { get; }

        /// <summary>
        /// Raises the minimum worker threads to at least four per processor and leaves the I/O
        /// minimum unchanged; for example, 8 processors give at least 32.
        /// </summary>
        static MessageExecutionPool()
        {
            int min, minIo;
            ThreadPool.GetMinThreads(out min, out minIo);
            ThreadPool.SetMinThreads(Math.Max(min, Environment.ProcessorCount * 4), minIo);
        }

        private ConcurrentDictionary<string, ProcessorQueue> _lanes = new ConcurrentDictionary<string, ProcessorQueue>();
        private ConcurrentBag<ProcessorQueue> _lanePool = new ConcurrentBag<ProcessorQueue>();

        public MessageExecutionPool(string name)
        {
            Name = name;
        }

        public void Queue(ProcessorBase processor)
        {
            var clientId = processor.FromClientId;

            if (!_lanePool.TryTake(out var newLane))
            {
                newLane = new ProcessorQueue();
            }

            ProcessorQueue lane = null;
            // TrySafeEnqueue fails only while the lane it finds is being removed, so the loop
            // looks the client up again until the removal is done and GetOrAdd stores newLane or a
            // lane that another caller added.
            do
            {
                lane = _lanes.GetOrAdd(clientId, newLane);
            } while (!lane.TrySafeEnqueue(processor));

            Log.Trace.Write($"Queued message to {Name}\\{clientId}@{lane?.GetHashCode():X8}: \r\n{processor.Message}");

            // When GetOrAdd stored newLane, this call owns the lane's worker; otherwise the unused
            // lane goes back to the bag.
            if (lane == newLane)
            {
                ThreadPool.QueueUserWorkItem(ExecuteLane, clientId);
            }
            else
            {
                _lanePool.Add(newLane);
            }
        }

        private void ExecuteLane(object state)
        {
            var clientId = state as string;
            if (!_lanes.TryGetValue(clientId, out var lane))
                return;

            var count = ExecuteLane(clientId, lane);

            try
            {
                // The switch from Running to Removing stops further enqueues, so after the lane
                // leaves the dictionary a second drain catches messages added before the switch.
                // EndRemoving then sets the lane to Ready before it is reused.
                if (lane.TryStartRemoving() && _lanes.TryRemove(clientId, out var removed) && lane == removed)
                {
                    count += ExecuteLane(clientId, lane);
                    lane.EndRemoving();
                    _lanePool.Add(lane);
                }
            }
            catch (Exception ex)
            {
                Log.Error.Exception(ex);
                throw;
            }
            finally
            {
                Log.Debug.Write($"End lane for client: {clientId}, {count} message executed.");
            }
        }

        private int ExecuteLane(string clientId, ProcessorQueue lane)
        {
            Log.Debug.Write($@"MPOOL[{Thread.CurrentThread.ManagedThreadId}]: Start lane in {Name} for client: {clientId} = {lane?.GetHashCode():X8}");

            var count = 0;
            // An exception from Process is logged and the outer loop goes on with the next
            // message. The failing message was already dequeued, so it is dropped and not counted;
            // for example, three messages with the second one throwing give a count of 2.
            while (!lane.IsEmpty)
            try
            {
                while (lane.TryDequeue(out var processor))
                {
                    Log.Trace.Write($"Start processing message for clientId {clientId}@{lane.GetHashCode():X8}:\r\n{processor.Message}");
                    processor.Process();
                    Log.Trace.Write($"Finished processing message for clientId {clientId}@{lane.GetHashCode():X8}:\r\n{processor.Message}");
                    count++;
                }
            }
            catch (Exception ex)
            {
                Log.Error.Write(ex);
            }

            return count;
        }

        private class ProcessorQueue : ConcurrentQueue<ProcessorBase>
        {
            enum QueueState
            {
                Ready,
                Running,
                Removing
            }

            /// <summary>
            /// Holds a QueueState value (0 Ready, 1 Running, 2 Removing) and changes only through
            /// Interlocked.CompareExchange.
            /// </summary>
            private int _state = 0; //default State == Ready

            /// <summary>
            /// Moves a Ready lane to Running; a lane that is already Running still accepts the
            /// message, and only a Removing lane refuses it.
            /// </summary>
            public bool TrySafeEnqueue(ProcessorBase processor)
            {
                //Ready → Running
                if (Interlocked.CompareExchange(ref _state, (int)QueueState.Running, (int)QueueState.Ready) == (int)QueueState.Removing)
                {
                    return false;
                }

                Enqueue(processor);
                return true;
            }

            internal bool TryStartRemoving()
            {
                //Running → Removing
                return Interlocked.CompareExchange(ref _state, (int)QueueState.Removing, (int)QueueState.Running) == (int)QueueState.Running;
            }

            internal void EndRemoving()
            {
                Interlocked.CompareExchange(ref _state, (int)QueueState.Ready, (int)QueueState.Removing);
            }
        }
    }
}
