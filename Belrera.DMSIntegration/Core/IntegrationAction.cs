using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Core
{
    /// <summary>
    /// Actions offered against a DMS. Each attribute carries a lexicon id and the English fallback
    /// text for its label.
    /// </summary>
    public enum IntegrationAction
    {
        [LexiconDescription(6044, "Activate")]
        Activate,
        [LexiconDescription(284, "Transfer")]
        Transfer,
        [LexiconDescription(182, "Part Inquiry")]
        PartInquiry,
        [LexiconDescription(60, "Customer Inquiry")]
        CustomerInquiry,
        /// <summary>
        /// The member order does not match the label numbers: DmsLogOff comes before DmsLogOn, so
        /// renumbering would shift the enum values.
        /// </summary>
        [LexiconDescription(140, "Log Off")]
        DmsLogOff,
        [LexiconDescription(141, "Log On")]
        DmsLogOn,
        [LexiconDescription(6334, "Locate Selected Part")]
        LocateSelectedPart,
        [LexiconDescription(6332, "Locate Ordered Parts")]
        LocateOrderedParts,
        [LexiconDescription(6328, "Locate Discount Part")]
        LocateDiscountPart,
        [LexiconDescription(6330, "Locate Motorcraft Part")]
        LocateMotorcraftPart
    }
}
