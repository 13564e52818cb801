namespace Belrera.DMSIntegration.BOM
{
    using Belrera.Common.Languages;
    /// <summary>
    /// Contains info about the AddressType - this type is related to CustomerAddress element in the XML node
    /// </summary>
    public enum AddressType
    {
        /// <summary>
        /// Postal has the value 0, so an uninitialised AddressType reads as Postal.
        /// </summary>
        [LexiconDescriptionAttribute(445, "Customer Address")]
        Postal = 0,
        [LexiconDescriptionAttribute(252, "Shipping Address")]
        Shipping = 1
    }

}
