namespace Belrera.DMSIntegration.BOM
{
    /// <summary>
    /// The order item types
    /// </summary>
    public enum OrderItemType
    {
        /// <summary>
        /// Bacic Dealer types
        /// </summary>
        Part,
        /// <summary>
        /// Members take implicit values by position, so inserting a member shifts the numeric value
        /// of every later one. XML uses the member names.
        /// </summary>
        Freeform,
        Kit,
        Menu,
        GenericPart,
        Sundry,
        Labour,
        /// <summary>
        /// Provider specific item types, here they are from AMS API
        /// </summary>
        PROM,
        FLUI,
        LABR,
        KITP,
        InvoiceLine,
        KPAR,
        /// <summary>
        /// Estimation related document items
        /// </summary>
        MLBR,
        MINV,
        MFLU,
        MPAR,
        MJOB,
        MPRO,
        MKIT,
        /// <summary>
        /// Job item types
        /// </summary>
        JOBI,
        JLBR,
        JFLU,
        JPAR,
        JPRO,
        JKIT,
        /// <summary>
        /// TryGroupSectionItems produces these. A root-level collection holding SECT items must
        /// hold no other type.
        /// </summary>
        SECT, // used internally to group items into sections.
        /// <summary>
        /// Lanromex item types
        /// </summary>
        FixedPriceLabour,
        Fluid,
        FlyWheelUnbalance,
        FixedValueFixedTimeLabour,
        FixedValueLabour,
        RateTimeLabour,
        TimeCategoryLabour,
        TradeItem,
        MerchandiseItem,
        CollectionItem
    }
}
