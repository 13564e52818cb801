/*
 * Stands for the absence of a DMS: an empty-named state of type None with the no-capabilities set.
 */
using Belrera.DMSIntegration.Data;
using System;

namespace Belrera.DMSIntegration.Core
{
	public class NoDmsState : DmsState
	{
		public NoDmsState() : base(String.Empty, DmsConnectionTypes.None, null, StaticCapabilitiesFactory.NoCapabilities)
		{
		}
	}

}
