using System.Windows.Forms;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// Summary description for HelpFile.
	/// </summary>
	class HelpFile
	{
		public static void Show()
		{
		}
	}
}
