using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Data
{
	/// <summary>
	/// Error status of the PART_ENQ, PARTENQ_GEN and PARTENQ_ACC responses.
	/// </summary>
	public enum MMPPartInquiryErrors
	{
		[LexiconDescription(-1, "Successful.")]
		Successful = 0,
		[LexiconDescription(-1, "The DMS does not know this part.")]
		UnknownPart,
		[LexiconDescription(-1, "The part is not in the master file.")]
		NotInMasterFile,
		[LexiconDescription(-1, "The part is not available for this customer.")]
		PartUnavailable
	}
}
