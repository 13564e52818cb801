/*
 * Lists local port numbers that are neither reserved nor in use for TCP or UDP. GetAvailablePorts
 * fills a 65536-bit map, one bit per port: first with the excluded ranges that netsh reports, then
 * with the ports of active endpoints. It then yields each unset port from startPort upward. For
 * any other protocol type nothing is marked, so every port from startPort to 65535 is yielded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace Belrera.Common.Communications
{
    public class PortLookup
    {
        public IEnumerable<int> GetAvailablePorts(ProtocolType protocolType, int startPort = 10000)
        {
            // Because this is an iterator, the map is built on first enumeration, not when the
            // method is called, and it is rebuilt on each new enumeration; a startPort above 65535
            // yields nothing.
            var unavailableBits = new BitArray(65536);
            SetReservedPorts(unavailableBits, protocolType);
            SetUsedPorts(unavailableBits, protocolType);
            for (int i = startPort; i < unavailableBits.Length; i++)
            {
                if (!unavailableBits[i])
                    yield return i;
            }
        }

        private void SetUsedPorts(BitArray unavailableBits, ProtocolType protocolType)
        {
            var ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            IEnumerable<IPEndPoint> ipEndPoints;
            switch (protocolType)
            {
                case ProtocolType.Tcp:
                    // For TCP, both listening sockets and the local end of established connections
                    // hold a port; Union also drops duplicate endpoints.
                    ipEndPoints = ipGlobalProperties.GetActiveTcpListeners().Union(ipGlobalProperties.GetActiveTcpConnections().Select(x => x.LocalEndPoint));
                    break;
                case ProtocolType.Udp:
                    ipEndPoints = ipGlobalProperties.GetActiveUdpListeners();
                    break;
                default:
                    ipEndPoints = null;
                    break;
            }
            if (ipEndPoints == null) return;

            foreach (IPEndPoint endpoint in ipEndPoints)
            {
                unavailableBits[endpoint.Port] = true;
            }
        }

        private static readonly char[] ReservedPortDelimiter = new[] { ' ', '\t' };
        private void SetReservedPorts(BitArray unavailableBits, ProtocolType protocolType)
        {
            string proto;
            switch (protocolType)
            {
                case ProtocolType.Tcp:
                    proto = "tcp";
                    break;
                case ProtocolType.Udp:
                    proto = "udp";
                    break;
                default:
                    proto = null;
                    break;
            }

            if (proto == null) return;

            var process = new Process();
            // Output redirection requires UseShellExecute to be false.
            process.StartInfo = new ProcessStartInfo("netsh", $"interface ipv4 show excludedportrange protocol={proto}") { RedirectStandardOutput = true, UseShellExecute = false };
            process.Start();
            process.WaitForExit();
            while (!process.StandardOutput.EndOfStream)
            {
                // Each line is split into at most two pieces on spaces or tabs, and a range is
                // marked only when both pieces parse as integers, so heading and separator lines
                // are ignored.
                string[] terms = process.StandardOutput.ReadLine().Split(ReservedPortDelimiter, 2, StringSplitOptions.RemoveEmptyEntries);
                int startPort, endPort;
                if (terms.Length >= 2 && int.TryParse(terms[0], out startPort) && int.TryParse(terms[1], out endPort)) {
                    // The range is inclusive; a line reading 50000 and 50059 marks 60 ports.
                    for (int i = startPort; i <= endPort; i++)
                    {
                        unavailableBits.Set(i, true);                        
                    }
                }
            }
        }
    }
}
