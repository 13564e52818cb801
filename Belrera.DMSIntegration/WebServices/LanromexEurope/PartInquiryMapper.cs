/*
 * Maps a part inquiry XML result onto part result table columns by registering, in the
 * constructor, one path per column with the generic mapper base. Paths starting with @ read
 * attributes, and the *: prefix on each step matches an element or attribute of that local name in
 * any namespace.
 */
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.WebServices.LanromexEurope
{
    public class PartInquiryMapper : LanromexXmlMapper<PartResultTableColumns>
    {
        public PartInquiryMapper()
        {
            // ID and Type are attributes of the item element itself, giving the part number and
            // its item number type.
            RegisterField("@ID", PartResultTableColumns.PartNo);
            RegisterField("@Type", PartResultTableColumns.ItemNoType);
            RegisterField(CommonElementNames.ErrorCode, PartResultTableColumns.ErrorCode);
            // The same three price paths repeat with an index from 0 to 5, paired with columns 1
            // to 6. So up to six Price entries fill PriceLevel, IncTax and ExTax groups, with the
            // level read from an attribute and both amounts from child elements.
            RegisterField("*:PriceInfo/*:Price/@*:Level", 0, PartResultTableColumns.PriceLevel1);
            RegisterField("*:PriceInfo/*:Price/*:IncTax", 0, PartResultTableColumns.IncTax1);
            RegisterField("*:PriceInfo/*:Price/*:ExTax", 0, PartResultTableColumns.ExTax1);
            RegisterField("*:PriceInfo/*:Price/@*:Level", 1, PartResultTableColumns.PriceLevel2);
            RegisterField("*:PriceInfo/*:Price/*:IncTax", 1, PartResultTableColumns.IncTax2);
            RegisterField("*:PriceInfo/*:Price/*:ExTax", 1, PartResultTableColumns.ExTax2);
            RegisterField("*:PriceInfo/*:Price/@*:Level", 2, PartResultTableColumns.PriceLevel3);
            RegisterField("*:PriceInfo/*:Price/*:IncTax", 2, PartResultTableColumns.IncTax3);
            RegisterField("*:PriceInfo/*:Price/*:ExTax", 2, PartResultTableColumns.ExTax3);
            RegisterField("*:PriceInfo/*:Price/@*:Level", 3, PartResultTableColumns.PriceLevel4);
            RegisterField("*:PriceInfo/*:Price/*:IncTax", 3, PartResultTableColumns.IncTax4);
            RegisterField("*:PriceInfo/*:Price/*:ExTax", 3, PartResultTableColumns.ExTax4);
            RegisterField("*:PriceInfo/*:Price/@*:Level", 4, PartResultTableColumns.PriceLevel5);
            RegisterField("*:PriceInfo/*:Price/*:IncTax", 4, PartResultTableColumns.IncTax5);
            RegisterField("*:PriceInfo/*:Price/*:ExTax", 4, PartResultTableColumns.ExTax5);
            RegisterField("*:PriceInfo/*:Price/@*:Level", 5, PartResultTableColumns.PriceLevel6);
            RegisterField("*:PriceInfo/*:Price/*:IncTax", 5, PartResultTableColumns.IncTax6);
            RegisterField("*:PriceInfo/*:Price/*:ExTax", 5, PartResultTableColumns.ExTax6);
            // ALT children give the superseding part number and its quantity.
            RegisterField("*:ALT/*:Number", PartResultTableColumns.SupersededBy);
            RegisterField("*:ALT/*:Quantity", PartResultTableColumns.NoOfParts);
            // Two paths, one directly under the item and one under StockInfo, are both registered
            // for the TotalStock column.
            RegisterField("*:TotalStock", PartResultTableColumns.TotalStock);
            RegisterField("*:StockInfo/*:TotalStock", PartResultTableColumns.TotalStock);
	        RegisterField("*:Description", PartResultTableColumns.PartDescription);
            RegisterField("*:AdditionalInfo", PartResultTableColumns.AdditionalInfo);
        }

    }
}
