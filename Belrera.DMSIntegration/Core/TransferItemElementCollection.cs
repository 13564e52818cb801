using System.Collections.Generic;

namespace Belrera.DMSIntegration.Core
{
	/// <summary>
	/// Plain list of item elements; it adds no members of its own.
	/// </summary>
	public class TransferItemElementCollection : List<ITransferItemElement>
    {
    }
}
