using System;

using Belrera.DMSIntegration.Common;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Delegate for intergration requests.
	/// </summary>
	public delegate IntegrationResult IntegrationEventHandler<TArgs>(Object sender, TArgs e);
}
