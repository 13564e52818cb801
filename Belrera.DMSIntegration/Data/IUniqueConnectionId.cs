namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Summary description for IUniqueConnectionId.
	/// </summary>
	public interface IUniqueConnectionId
	{
		string UniqueId
		{
			get;
		}
	}
}
