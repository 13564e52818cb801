/*
 * Builds the capability set that applies to one DMS connection's settings.
 */
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.Core
{
	public interface ICapabilitiesFactory
	{
		IDmsCapabilities Create( DmsConnection connectionSettings );
	}
}
