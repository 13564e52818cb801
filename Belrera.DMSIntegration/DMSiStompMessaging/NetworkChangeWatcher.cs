/*
 * Turns operating-system network notifications into a NetworkChanged event that carries true or
 * false availability. Both the address-changed and the availability-changed notifications run
 * CheckChange, which cancels any pending recheck and raises true at once if a usable interface is
 * found. Otherwise a one-shot 5 second timer rechecks, and one more failed recheck raises false,
 * so a lasting outage is reported about 10 seconds after the notification. The static constructor
 * subscribes to both notifications when the class is first used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;

namespace Belrera.DMSIntegration.DMSiStompMessaging
{
    public class NetworkAvailabilityChangedEventArgs
    {
        public NetworkAvailabilityChangedEventArgs(bool availability)
        {
            Availability = availability;
        }

        public bool Availability { get; private set; }
    }

    /// <summary>
    /// See reference below:
    /// http://stackoverflow.com/questions/277860/c-sharp-detecting-whether-connection-is-on-a-network
    /// </summary>
    public static class NetworkChangeWatcher
    {
        /// <summary>
        /// Raised with a null sender on whichever thread ran the check, either the notification
        /// thread or the timer thread; true can be raised again for each new notification.
        /// </summary>
        public static event EventHandler<NetworkAvailabilityChangedEventArgs> NetworkChanged;

        private static readonly HashSet<NetworkInterfaceType> SkippedInterfaceTypes = new HashSet<NetworkInterfaceType> {
            NetworkInterfaceType.Tunnel,
            NetworkInterfaceType.Loopback,
        };

        /// <summary>
        /// Created disarmed; each Change call arms it again as a one-shot.
        /// </summary>
        private static readonly Timer _checkAgainTimer = new Timer(CheckAgainLater, null, Timeout.Infinite, Timeout.Infinite);
        /// <summary>
        /// Decides whether the next failed recheck arms one more recheck (true) or raises false; it
        /// does not change the arguments that the availability check uses.
        /// </summary>
        private static bool checkBytesNext = true;

        static NetworkChangeWatcher()
        {
            // NetworkAddressChanged : local IP address has been changed
            // NetworkAvailabilityChanged : system availability has changed
            //     >> availability may changed in the situation that loopback is going down/up.
            // Note: Only subscribing NetworkAvailabilityChanged cannot detect local IP address changing 
            //       in a network cable disconnected/connected situation.
            NetworkChange.NetworkAddressChanged += NetworkChange_NetworkAddressChanged;
            NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
        }

        private static void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            CheckChange();
        }

        private static void CheckChange()
        {
            CheckChange(() => { SetCheckAgainLater(true); });
        }

        /// <summary>
        /// Every path disarms the timer first, so a new notification cancels any pending recheck.
        /// For example, down at 0 s, still down at the 5 s recheck so it is armed again, and still
        /// down at 10 s, so false is raised; success at any step raises true.
        /// </summary>
        private static void CheckChange(Action actionIfNotAvailable)
        {
            DisableCheckAgain();

            if (IsNetworkAvailable(true))
            {
                RaiseEvent(true);
            }
            else
            {
                actionIfNotAvailable?.Invoke();
            }
        }

        private static void SetCheckAgainLater(bool checkHasDataReceivedAndSent)
        {
            checkBytesNext = checkHasDataReceivedAndSent;
            _checkAgainTimer.Change(5000, Timeout.Infinite);
        }

        private static void DisableCheckAgain()
        {
            _checkAgainTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private static void CheckAgainLater(object state)
        {
            CheckChange(() =>
            {
                if (checkBytesNext)
                {
                    SetCheckAgainLater(false);
                }
                else
                {
                    RaiseEvent(false);
                }
            });
        }

        private static void RaiseEvent(bool available)
        {
            NetworkChanged?.Invoke(null, new NetworkAvailabilityChangedEventArgs(available));
        }


        private static void NetworkChange_NetworkAddressChanged(object sender, EventArgs e)
        {
            CheckChange();
        }

        /// <summary>
        /// Returns false when the system reports no network, or when listing interfaces or reading
        /// their statistics throws. Otherwise returns true if any interface is Up, is not a tunnel
        /// or loopback and, when the flag is set, has traffic.
        /// </summary>
        public static bool IsNetworkAvailable(bool checkHasDataReceivedAndSent)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return false;
            }

            try
            {
                return NetworkInterface.GetAllNetworkInterfaces().Any(nif =>
                    IsValidInterface(nif)
                    );
            }
            catch
            {
                return false;
            }

            bool IsValidInterface(NetworkInterface nif)
            {
                return nif.OperationalStatus == OperationalStatus.Up
                       && !SkippedInterfaceTypes.Contains(nif.NetworkInterfaceType)
                       && (!checkHasDataReceivedAndSent || HasDataReceivedOrSent(nif));
            }
        }

        private static bool HasDataReceivedOrSent(NetworkInterface nif)
        {
            var statistics = nif.GetIPStatistics();
            // Requires both counters to be positive, so an interface that has only received or
            // only sent counts as unused.
            return statistics.BytesReceived > 0 && statistics.BytesSent > 0;
        }
    }
}
