/*
 * Chooses the capability set for a DMS connection. Null settings get the empty set, web-services
 * connections build a WebServicesConnection and return its State, and every other type is
 * delegated to StaticCapabilitiesFactory.
 */
using Belrera.DMSIntegration.Data;
using System;
using System.Threading;

namespace Belrera.DMSIntegration.Core
{
	public class CapabilitiesFactory
	{
		public static CapabilitiesFactory Instance
		{
			get
			{
				return _instance.Value;
			}
		}

		/// <summary>
		/// PublicationOnly lets racing threads each build an instance, but only one is published
		/// and returned from then on.
		/// </summary>
		private static readonly Lazy<CapabilitiesFactory> _instance = new Lazy<CapabilitiesFactory>(() => new CapabilitiesFactory(), LazyThreadSafetyMode.PublicationOnly);


		private CapabilitiesFactory()
		{
		}



		public IDmsCapabilities Create(DmsConnection connectionSettings)
		{
			if (connectionSettings == null)
			{
				return StaticCapabilitiesFactory.NoCapabilities;
			}

			if (connectionSettings.GetConnectionType() == DmsConnectionTypes.WebServices)
			{
				// Make a new WebServicesConnection and poke the state in to the Client Capabilities
				WebServicesConnection conn = new WebServicesConnection(connectionSettings, null);
				return conn.State;
			}

			return StaticCapabilitiesFactory.Instance.Create(connectionSettings);
		}
	}

}
