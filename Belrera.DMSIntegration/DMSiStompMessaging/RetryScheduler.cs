/*
 * Drives reconnect attempts by arming a one-shot timer for each delay taken from a RetrySchedule
 * and calling the callback when the timer fires. MoveNext advances the schedule, marks a retry as
 * pending, counts it and arms the timer. Reset and Dispose clear the pending mark and stop the
 * timer, so a timer that fires after them does nothing. When NetworkChangeWatcher reports the
 * network available while a retry is pending, the schedule restarts and the callback runs about 10
 * ms later. An upgradeable read lock guards the checks and a write lock guards each state change.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Belrera.DMSIntegration.DMSiStompMessaging
{
    public class RetryScheduler : System.Collections.Generic.IEnumerator<int>
    {
        TimerCallback _callback;
        RetrySchedule _retrySchedule;
        Timer _timer;
        ReaderWriterLockSlim _lock = new ReaderWriterLockSlim();
        bool _hitEnd;
        /// <summary>
        /// Is 1 while a retry is pending and 0 otherwise; HandleCallBack clears it, so each arming
        /// leads to at most one callback.
        /// </summary>
        int _retrying;

        public RetryScheduler(TimerCallback callback, RetrySchedule schedule)
        {
            EnsureNotNull(callback, nameof(callback));
            EnsureNotNull(schedule, nameof(schedule));

            _callback = callback;
            _retrySchedule = schedule;
            // Created disarmed, so nothing fires until MoveNext or ImmediateRestart arms it.
            _timer = new Timer(HandleCallBack, this, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            NetworkChangeWatcher.NetworkChanged += NetworkChangeWatcher_NetworkChanged;
        }

        void HandleCallBack(object state)
        {
            var isRetrying = 0;
            SemiCriticalBlock(() =>
            {
                if (_retrying == 0)
                {
                    return;
                }

                CriticalBlock(() =>
                {
                    // Switches 1 to 0 under the write lock, taken as an upgrade from the read
                    // lock, and the callback runs only after both locks are released.
                    isRetrying = Interlocked.CompareExchange(ref _retrying, 0, 1);
                });
            });
            
            if (isRetrying == 1)
            {
                _callback(state);
            }
        }

#region Support
        void EnsureNotNull<T>(T argument, string parameterName) where T : class
        {
            if (argument == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }

        void NetworkChangeWatcher_NetworkChanged(object sender, NetworkAvailabilityChangedEventArgs e)
        {
            if (!e.Availability)
            {
                return;
            }

            // Only a pending retry is restarted; an idle scheduler ignores the network coming
            // back.
            SemiCriticalBlock(() =>
            {
                if (_retrying == 0)
                {
                    return;
                }
                ImmediateRestartCore($"network changed.");
            });
        }
#endregion

        public RetrySchedule Schedule
        {
            get
            {
                return _retrySchedule;
            }
            set
            {
                // Setting a schedule also resets the scheduler, which clears the count and any
                // pending retry.
                _retrySchedule = value;
                Reset();
            }
        }

        public int RetryCount { get; private set; }

        public int Current
        {
            get
            {
                return RetryCount;
            }
        }

        object System.Collections.IEnumerator.Current
        {
            get
            {
                return RetryCount;
            }
        }

        public void ImmediateRestart()
        {
            ImmediateRestartCore("calling ImmediateRestart");
        }

        /// <summary>
        /// Sets RetryCount back to 0 and rewinds the schedule, then marks a retry as pending so
        /// HandleCallBack runs the callback in 10 ms.
        /// </summary>
        private void ImmediateRestartCore(string cause)
        {
            CriticalBlock(() =>
            {
                Belrera.Common.Log.Info.Write($"Immidiate reconnecting initiated by {cause}: \r\n{new StackTrace(true)}");

                ResetCore();

                Interlocked.Exchange(ref _retrying, 1);
                _timer.Change(10, System.Threading.Timeout.Infinite);
            });
        }

        public bool MoveNext()
        {
            Belrera.Common.Log.Info.Write($"Retry connecting initiated: \r\n{new StackTrace(true)}");

            // Once a call has found the schedule used up, later calls return false without
            // touching the timer until Reset clears _hitEnd.
            if (_hitEnd)
            {
                return false;
            }

            _hitEnd = !_retrySchedule.MoveNext();
            CriticalBlock(() =>
            {
                var ts = _retrySchedule.Current;
                Belrera.Common.Log.Info.Write($"Retry connecting after {ts.ToString(@"dd\ hh\:mm\:ss\.fffffff")}");
                Interlocked.Exchange(ref _retrying, 1);
                RetryCount++;
                _timer.Change(ts, System.Threading.Timeout.InfiniteTimeSpan);
            });

            return !_hitEnd;
        }

        void SemiCriticalBlock(Action action)
        {
            _lock.EnterUpgradeableReadLock();

            try
            {
                if (action == null)
                {
                    return;
                }

                action();
            }
            finally
            {
                _lock.ExitUpgradeableReadLock();
            }
        }

        void CriticalBlock(Action action)
        {
            _lock.EnterWriteLock();

            try
            {
                if (action == null)
                {
                    return;
                }

                action();
            }
            finally
            {
                _lock.ExitWriteLock();
            }
        }

        public void Reset()
        {
            Belrera.Common.Log.Info.Write($"Reset scheduler: \r\n{new StackTrace(true)}");
            _hitEnd = false;
            CriticalBlock(ResetCore);
        }

        void ResetCore()
        {
            Interlocked.Exchange(ref _retrying, 0);
            RetryCount = 0;

            _timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            _retrySchedule.Reset();
        }

        /// <summary>
        /// Clears the pending mark and stops the timer under the lock before disposing it, so a
        /// HandleCallBack that is already queued finds no retry pending.
        /// </summary>
        public void Dispose()
        {
            CriticalBlock(() =>
            {
                Interlocked.Exchange(ref _retrying, 0);
                _timer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            });

            _timer.Dispose();
        }
    }
}
