using System;

using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Status messages passed with a connection status change.
	/// </summary>
	[Serializable()]
	public enum MmpMessages
	{
		/// <summary>
		/// Values are explicit only for the first member and run on from zero, so inserting a
		/// member shifts the value of every member after it.
		/// </summary>
		[LexiconDescription(-1, "Retrieving from XML program")]
		RetrieveFromXmlProgram = 0,
		[LexiconDescription(-1, "Logging on")]
		Logon,
		[LexiconDescription(-1, "Logging off")]
		Logoff,
		[LexiconDescription(-1, "Searching customers")]
		SEARCHING_CUSTOMERS,
		[LexiconDescription(-1, "Searching current customers")]
		SEARCHING_CURRENT_CUSTOMERS,
		[LexiconDescription(-1, "Searching parts")]
		SEARCHING_PARTS
	}
}
