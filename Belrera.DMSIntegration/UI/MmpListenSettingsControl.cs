using System;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.UI
{
	/// <summary>
	/// MMP connection that listens on a port for the DMS.
	/// </summary>
	public class MmpListenSettingsControl : MmpSettingsControl, IMmpListenView
	{
		private enum LexiconText
		{
			[LexiconDescription(-1, "Assign User Ports...")]
			AssignUserPorts,
		}

		public MmpListenSettingsControl()
			: base(DmsConnectionTypes.MmpListenForConnection)
		{
			// Only the port row is added here, with the Assign button beside it. The logon fields
			// stay null on this page.
			addPortRow(newButton(LexiconText.AssignUserPorts, (sender, e) => AssignUserPorts?.Invoke(this, e)));
		}

		public event EventHandler AssignUserPorts;

		public void SetValidationError(MmpListenValidationErrors validationError)
		{
			// The port is this page's only field, so every error other than None is shown on it.
			if (validationError == MmpListenValidationErrors.None)
				showValidationError(null, validationError);
			else
				showValidationError(textBoxPort, validationError);
		}
	}
}
