/*
 * Keeps one shared TCPIP listening instance per connection, direction and user, so two-way
 * listening connections are reused rather than reopened. Reload compares the pooled instances with
 * the current listen-for-connection settings and stops and drops any whose configuration is gone
 * or whose port changed. It then fetches each configured instance through Get and initialises it
 * if needed. Get pools a new TCPIP only when it listens and its direction is Microcat. ShutdownAll
 * force-cleans every pooled instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Belrera.Common;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.MMP
{
	public class TCPIPPool
	{
		private bool _shuttingDown;
		private readonly ConcurrentDictionary<string, TCPIP> _listeningTCPs = new ConcurrentDictionary<string, TCPIP>();

		/// <summary>
		/// PublicationOnly may run the constructor on several threads but publishes one instance;
		/// the constructor holds nothing, so extra copies are simply dropped.
		/// </summary>
		private static readonly Lazy<TCPIPPool> _instance = new Lazy<TCPIPPool>(
			() => new TCPIPPool(), LazyThreadSafetyMode.PublicationOnly);

		private TCPIPPool()
		{
		}

		public static TCPIPPool Instance { get { return _instance.Value; } }

		public void Reload(List<DmsConnection> connections, string defaultUserName, MMPDirections direction = MMPDirections.Microcat)
		{
			Log.Debug.Write("Start new server and drop unused ones begin.");
			try
			{
				if (ClientConfig.ConnectsToService || direction != MMPDirections.Microcat)
				{
					// Listening servers are only pooled for two-way connections when not connecting through the service
					return;
				}

				// the current configurations of the listening connections
				var configsAsSpec = connections
					.Where(connection => connection.GetConnectionType(DmsConnectionTypes.None) == DmsConnectionTypes.MmpListenForConnection)
					.Select(connection => MicrocatMessagingProtocol.GetSpecification(connection, direction))
					.ToDictionary(item => GetKey(item, defaultUserName));

				// Drop pooled servers whose configuration is gone or whose listening port has changed
				foreach ( var tcpForUuid in _listeningTCPs.Keys )
				{
					// Keys returns a snapshot, so removing entries inside this loop does not
					// disturb it.
					var tcp = _listeningTCPs[tcpForUuid];
					if ( configsAsSpec.TryGetValue( tcpForUuid, out var specification )
						&& specification != null )
					{
						// Compares trimmed ports, so a pooled " 5000" matches a configured "5000"
						// and keeps running; any real change stops it and lets the loop below
						// create a new one.
						if ( specification.Settings.MmpSettings[ 0 ].ListeningPort?.Trim() == tcp.ListeningPort?.Trim() )
						{
							continue;
						}
					}

					try
					{
						Log.Debug.Write( "Cleaning up unused listening MMP connection " + tcpForUuid );
						_listeningTCPs.TryRemove( tcpForUuid, out var obj );
						obj.ForceCleanUp();
					}
					catch ( Exception ex )
					{
						Log.Warn.Write( $"Error when cleanning up unused listening MMP connection {tcpForUuid}:\r\n{ex}" );
					}
				}

				foreach (Specification specificationUuid in configsAsSpec.Values)
				{
					try
					{
						// Get always builds a new TCPIP; if the key is already pooled the stored
						// one is returned and the new one is dropped, having started no server
						// since only Initialise does that.
						var tcp = Get(specificationUuid, defaultUserName);
						// Initialising only uninitialised instances keeps repeated Reloads from
						// raising the instance's initialise count.
						if (tcp.IsInitialised == false)
						{
							// Initialize the pooled resource.
							tcp.Initialise();
						}
					}
					catch (Exception ex)
					{
						Log.Error.Write($"Error occured when trying to create or add TCPs:\r\n{ex}");
					}
				}
			}
			catch (Exception ex)
			{
				Log.Error.Write($"Error occured when trying to reload TCPs:\r\n{ex}");
			}
			finally
			{
				Log.Debug.Write("Start new server and drop unused ones finished.");
			}
		}

		public TCPIP Get(Specification specification, string userName)
		{
			// While shutting down, callers get null and must check for it.
			if (_shuttingDown)
			{
				return null;
			}
			if (specification == null)
			{
				throw new ArgumentNullException("specification");
			}
			string key = GetKey(specification, userName);
			Log.Debug.Write($"Start creating new TCPIP: {key}");
			try
			{
				var tcp = new TCPIP(specification, userName);

				if (tcp.IsServer == false || specification.Direction != MMPDirections.Microcat)
				{
					// If connection configurations are not for the POS server
					// don't cache (don't pool) it to keep the original creation-rule.
					return tcp;
				}
				
				// GetOrAdd keeps whichever instance reached the key first; ReferenceEquals shows
				// whether that was this call's.
				var ret = _listeningTCPs.GetOrAdd( key, tcp );
				if (ReferenceEquals(ret, tcp))
				{
					Log.Debug.Write($"TCPIP added into the pool: {key}");
				}
				return ret;
			}
			finally
			{
				Log.Debug.Write($"End creating new TCPIP: {key}");
			}
		}


		public void ShutdownAll()
		{
			Log.Info.Write($"Shutting down MMP Listening servers: {_listeningTCPs.Count}");
			try
			{
				foreach (var tcp in _listeningTCPs.Values)
				{
					try
					{
						// Cleaned instances stay in the dictionary, and each failure is logged so
						// the rest still shut down.
						tcp.ForceCleanUp();
					}
					catch (Exception ex)
					{
						Log.Debug.Write($"Error when shutting down TCP server:\r\n{ex}");
					}
				}
			}
			finally
			{
				Log.Info.Write("MMP Listening servers are all shut down.");
			}
		}

		private static string GetKey(Specification specification, string userName)
		{
			var serverId = specification.Settings?.UniqueId?.ToLower();
			if (serverId == null)
			{
				throw new ArgumentException("Does not specify connection UID.", "specification");
			}
			// D writes the direction enum as its number: UniqueId "AB12", a direction with value 1
			// and user "user1" give "ab12-1-user1"; a null user leaves a trailing dash.
			return $"{serverId}-{specification.Direction:D}-{userName}";
		}
	}
}
