using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// The SSM keystroke page for the batch connection type.
	/// </summary>
	public class SsmKeystrokeBatchSettingsControl : SsmKeystrokeSettingsControl
	{
		public SsmKeystrokeBatchSettingsControl()
			: base(DmsConnectionTypes.SsmKeystrokeBatch)
		{
		}
	}
}
