using Belrera.Common.Languages;

namespace Belrera.DMSIntegration.Core.AddField
{
    /// <summary>
    /// Members take implicit values in declaration order, starting at 0. Inserting, removing or
    /// moving a member renumbers every member after it, so anything that holds these kinds as
    /// integers would then read a different kind. New kinds belong at the end.
    /// </summary>
    public enum FieldType
    {
        /// <summary>
        /// Several brand codes share one sample here: TMC and APB, HYW and HYG, CHR and KIA, FNA
        /// and FEU. A sample alone therefore does not identify the brand.
        /// </summary>
        [LexiconDescription(1215, "Number")]
        [ExampleText("FCA", "F2WY 1007 A")]
        [ExampleText("FAP", "EA 16612-B")]
        [ExampleText("FNA", "F2WY 1007-A")]
        [ExampleText("TMC", "90915-10004")]
        [ExampleText("TMHU", "47010-33310-71")]
        [ExampleText("MAZ", "1456-23-570A")]
        [ExampleText("LRE", "LR023086")]
        [ExampleText("HYW", "222262G000")]
        [ExampleText("HYG", "222262G000")]
        [ExampleText("SSM", "5064 710AA")]
        [ExampleText("SST", "4354113")]
        [ExampleText("APB", "90915-10004")]
        [ExampleText("CHR", "04616671AC")]
        [ExampleText("DMC", "12345-67890-A00")]
        [ExampleText("FEU", "F2WY 1007-A")]
        [ExampleText("HOA", "08E12TC0720")]
        [ExampleText("KIA", "04616671AC")]
        [ExampleText("TMCA", "94615-18544")]
        [ExampleText("NMC", "01555-00791")]
        ItemNumber,

        [LexiconDescription(277, "Text")]
        Text,

        [LexiconDescription(6210, "Character Code")]
        CharacterCode,

        [LexiconDescription(6444, "Special Key")]
        SpecialKey,

        /// <summary>
        /// BlankField and DmsNumber are the only members whose lexicon id is -1.
        /// </summary>
        [LexiconDescription(-1, "Blank Field")]
        [ExampleText(" ")]
        BlankField,

        [LexiconDescription(1679, "Delay")]
        Delay,

        [LexiconDescription(8624, "Pause/Prompt")]
        PausePrompt,

        /// <summary>
        /// The English text "Date and Time" is 13 characters, within the 18-character width the
        /// context gives. Every translation of id 7577 has to fit that same 18.
        /// </summary>
        [LexiconDescription(7577, "Date and Time", Context = "Used on a button. The maximum width is 18 characters.")]
        CurrentDateTime,
        [LexiconDescription(224, "Return")]
        Return,
        [LexiconDescription(136, "Line feed")]
        Linefeed,
        [LexiconDescription(270, "Tab")]
        Tab,
        [LexiconDescription(5164, "Space")]
        Space,

        [LexiconDescription(53, "Comma")]
        [ExampleText(",")]
        Comma,

        [LexiconDescription(213, "Quantity")]
        [ExampleText("1")]
        QuantityToOrder,

        [LexiconDescription(72, "Description")]
        [ExampleText("Oil Filter")]
        Description,

        /// <summary>
        /// This sample and the TaxPercentage sample are written as percents, where 10.00 stands for
        /// ten percent. TaxRatePercent and SubletTaxRangePercent are written as fractions, so the
        /// same rate appears there as 0.1.
        /// </summary>
        [LexiconDescription(5074, "Adjustment Percentage")]
        [ExampleText("15.55")]
        AdjustmentPercentage,

        [LexiconDescription(5073, "Tax Percentage")]
        [ExampleText("10.00")]
        TaxPercentage,

        [LexiconDescription(6486, "Vehicle Code")]
        [ExampleText("MAZ", "AABF03")]
        [ExampleText("TMC", "273550")]
        [ExampleText("LRE", "")]
        [ExampleText("HYW", "")]
        [ExampleText("HYG", "")]
        [ExampleText("SSM", "273550")]
        [ExampleText("NMC", "R51MAR")]
        VehicleCode,

        [LexiconDescription(5688, "Vehicle Name")]
        [ExampleText("FAP", "Fiesta B6 2008-")]
        [ExampleText("FNA", "Cougar MF 1980-1997")]
        [ExampleText("LRE", "LR3/Discovery 3 (GCAT) 2005-")]
        [ExampleText("MAZ", "レーザー (1989, H.1-) [AABF03]")]
        [ExampleText("TMC", "Avensis - ADT251,AZT25#,CDT250,ZZT25# (0301-    ) [273550]")]
        [ExampleText("TMHU", "G121 Model 02-7FDK30")]
        [ExampleText("SSM", "G121 Model 02-7FDK30")]
        [ExampleText("NMC", "CLAMP-HOSE")]
        VehicleName,

        [LexiconDescription(202, "Price")]
        [ExampleText("21.80")]
        RetailPrice,

        /// <summary>
        /// The MAZ sample has leading and inner spaces. Samples are string literals, so this
        /// padding is kept as written and must not be trimmed.
        /// </summary>
        [LexiconDescription(299, "VIN")]
        [ExampleText("LRE", "SALAAA6499A507163")]
        [ExampleText("FAP", "1LNHM86S74Y618742")]
        [ExampleText("FNA", "1LNHM86S74Y618742")]
        [ExampleText("TMC", "JT111AC1000017031")]
        [ExampleText("TMHU", "10230")]
        [ExampleText("MAZ", "   BF3PF   100014")]
        [ExampleText("SSM", "JT111AC1000017031")]
        [ExampleText("NMC", "VSKJVWR51A0321098")]
        VIN,

        /// <summary>
        /// This member has both a brand-less sample and a separate one for LRE.
        /// </summary>
        [LexiconDescription(1315, "Registration Number")]
        [ExampleText("KWU237")]
        [ExampleText("LRE", "73HKF2")]
        RegistrationNumber,

        /// <summary>
        /// The leading zeros in "002" are part of the sample string and are not a numeric value.
        /// </summary>
        [LexiconDescription(9330, "Total Parts Quantity")]
        [ExampleText("002")]
        TotalPartsCount,

        [LexiconDescription(61, "Customer Name")]
        [ExampleText("Alex Sample")]
        CustomerName,

        [LexiconDescription(8, "Account Number")]
        [ExampleText("1234")]
        AccountNumber,

        [LexiconDescription(6396, "Reference Number")]
        [ExampleText("4321")]
        ReferenceNumber,

        [LexiconDescription(-1, "DMS Number")]
        [ExampleText("321")]
        DmsNumber,

        [LexiconDescription(6240, "Customer Address Street 1")]
        [ExampleText("Northwind Parts Ltd")]
        CustomerAddressStreet1,

        [LexiconDescription(6241, "Customer Address Street 2")]
        [ExampleText("12 Sample Street")]
        CustomerAddressStreet2,

        [LexiconDescription(6242, "Customer Address Suburb")]
        [ExampleText("Springfield")]
        CustomerAddressSuburb,

        [LexiconDescription(6239, "Customer Address State")]
        [ExampleText("NSW")]
        CustomerAddressState,

        [LexiconDescription(6238, "Customer Address Postcode")]
        [ExampleText("2999")]
        CustomerAddressPostcode,

        [LexiconDescription(6234, "Customer Address Country")]
        [ExampleText("Australia")]
        CustomerAddressCountry,

        [LexiconDescription(6237, "Customer Address PhoneNumber")]
        [ExampleText("+61 2 5550 0100")]
        CustomerAddressPhoneNumber,

        [LexiconDescription(6236, "Customer Address FaxNumber")]
        [ExampleText("+61 2 5550 0199")]
        CustomerAddressFaxNumber,

        [LexiconDescription(6233, "Customer Address ContactName")]
        [ExampleText("Alex Sample")]
        CustomerAddressContactName,

        [LexiconDescription(6235, "Customer Address Email")]
        [ExampleText("support@northwindparts.example")]
        CustomerAddressEmail,

        [LexiconDescription(6438, "Shipping Address Street 1")]
        [ExampleText("Northwind Parts Ltd")]
        ShippingAddressStreet1,

        [LexiconDescription(6439, "Shipping Address Street 2")]
        [ExampleText("Locked Bag 1000")]
        ShippingAddressStreet2,

        [LexiconDescription(6440, "Shipping Address Suburb")]
        [ExampleText("Springfield")]
        ShippingAddressSuburb,

        [LexiconDescription(6437, "Shipping Address State")]
        [ExampleText("NSW")]
        ShippingAddressState,

        [LexiconDescription(6436, "Shipping Address Postcode")]
        [ExampleText("2999")]
        ShippingAddressPostcode,

        [LexiconDescription(6432, "Shipping Address Country")]
        [ExampleText("Australia")]
        ShippingAddressCountry,

        [LexiconDescription(6435, "Shipping Address PhoneNumber")]
        [ExampleText("+61 2 5550 0100")]
        ShippingAddressPhoneNumber,

        [LexiconDescription(6434, "Shipping Address FaxNumber")]
        [ExampleText("+61 2 5550 0199")]
        ShippingAddressFaxNumber,

        [LexiconDescription(6431, "Shipping Address ContactName")]
        [ExampleText("Alex Sample")]
        ShippingAddressContactName,

        [LexiconDescription(6433, "Shipping Address Email")]
        [ExampleText("support@northwindparts.example")]
        ShippingAddressEmail,

        [LexiconDescription(1068, "Franchise")]
        [ExampleText("Test", "TT")]
        [ExampleText("LRE", "LR")]
        [ExampleText("FNA", "FO")]
        [ExampleText("FAP", "FO")]
        [ExampleText("TMC", "TO")]
        [ExampleText("TMHU", "TMHU")]
        [ExampleText("MAZ", "MZ")]
        [ExampleText("SSM", "TOYO")]
        [ExampleText("NMC", "NI")]
        Franchise,

        [LexiconDescription(4920, "Order Total")]
        [ExampleText("30.00")]
        OrderTotal,

        /// <summary>
        /// This member carries three brand-less samples, one for each order type, rather than a
        /// single sample.
        /// </summary>
        [LexiconDescription(177, "Order Type")]
        [ExampleText("Quotation")]
        [ExampleText("Picking Slip")]
        [ExampleText("Invoice")]
        OrderType,

        [LexiconDescription(2203, "General")]
        General,

        [LexiconDescription(8467, "Export Details")]
        ExportDetails,

        [LexiconDescription(290, "Username")]
        [ExampleText("Northwind")]
        Username,

        [LexiconDescription(8468, "Export Date")]
        [ExampleText("2.00308E+11")]
        ExportDate,

        [LexiconDescription(8469, "Export Version")]
        [ExampleText("1.2")]
        ExportVersion,

        [LexiconDescription(8470, "Quote Info")]
        QuoteInfo,

        [LexiconDescription(8471, "Quote Number")]
        [ExampleText("134")]
        QuoteNumber,

        [LexiconDescription(8445, "Quote Created")]
        [ExampleText("2.00308E+11")]
        QuoteCreated,

        [LexiconDescription(8446, "Quote Updated")]
        [ExampleText("2.00308E+11")]
        QuoteUpdated,

        [LexiconDescription(8472, "Quote Expiry")]
        [ExampleText("2.00309E+11")]
        QuoteExpiry,

        [LexiconDescription(8473, "Quote Consultant")]
        [ExampleText("Joe Bloggs")]
        QuoteConsultant,

        [LexiconDescription(7091, "Technician")]
        [ExampleText("Chris Example")]
        Technician,

        [LexiconDescription(8474, "Quote Consultant No")]
        [ExampleText("111")]
        QuoteConsultantNo,

        [LexiconDescription(8475, "Technician No")]
        [ExampleText("112")]
        TechnicianNo,

        [LexiconDescription(765, "Invoice No")]
        InvoiceNo,

        [LexiconDescription(8476, "JobReady Time")]
        JobReadyTime,

        [LexiconDescription(8456, "Payment Type")]
        PaymentType,

        [LexiconDescription(375, "Language")]
        Language,

        [LexiconDescription(8443, "Quote Details")]
        QuoteDetails,

        /// <summary>
        /// The labour samples imply a rate of 75 per unit of time, since 3.3 × 75 = 247.5. The
        /// job-level samples use the same rate: OperationLabourTime 0.5 × 75 = LabourPrice 37.5.
        /// </summary>
        [LexiconDescription(1759, "Labour Time")]
        [ExampleText("3.3")]
        LabourTime,

        [LexiconDescription(3960, "Labour Cost")]
        [ExampleText("247.5")]
        LabourCost,

        [LexiconDescription(8477, "Parts Cost")]
        [ExampleText("93.75")]
        PartsCost,

        [LexiconDescription(8478, "Sublet Cost")]
        [ExampleText("300")]
        SubletCost,

        [LexiconDescription(8479, "Sundries Cost")]
        [ExampleText("21.45")]
        SundriesCost,

        /// <summary>
        /// The sample equals LabourCost 247.5 + PartsCost 93.75 + SundriesCost 21.45 = 362.7. The
        /// SubletCost sample of 300 is not part of that sum.
        /// </summary>
        [LexiconDescription(8480, "Total Cost")]
        [ExampleText("362.7")]
        TotalCost,

        /// <summary>
        /// 36.27 is 10% of the TotalCost sample 362.7. This matches the TaxPercentage sample 10.00
        /// and the TaxRatePercent sample 0.1.
        /// </summary>
        [LexiconDescription(8481, "Tax Cost")]
        [ExampleText("36.27")]
        TaxCost,

        /// <summary>
        /// 398.97 = TotalCost 362.7 + TaxCost 36.27.
        /// </summary>
        [LexiconDescription(8448, "Grand Total")]
        [ExampleText("398.97")]
        GrandTotal,

        [LexiconDescription(5174, "Discount")]
        [ExampleText("20.99")]
        Discount,

        [LexiconDescription(3239, "Customer Details")]
        CustomerDetails,

        [LexiconDescription(3240, "Company Name")]
        [ExampleText("NORTHWIND PARTS LTD")]
        CompanyName,

        [LexiconDescription(424, "Street")]
        [ExampleText("45 Example Road")]
        Street,

        [LexiconDescription(425, "City")]
        [ExampleText("Riverton")]
        City,

        [LexiconDescription(345, "State")]
        [ExampleText("NSW")]
        State,

        [LexiconDescription(3512, "Post Code")]
        [ExampleText("2999")]
        PostCode,

        [LexiconDescription(1633, "Telephone")]
        [ExampleText("61355500100")]
        Telephone,

        [LexiconDescription(1634, "Fax")]
        [ExampleText("61255500199")]
        Fax,

        [LexiconDescription(7451, "Mobile No")]
        [ExampleText("61411221123")]
        MobileNo,

        [LexiconDescription(3323, "Email")]
        [ExampleText("customer@mail.example")]
        Email,

        [LexiconDescription(272, "Tax No")]
        [ExampleText("87645362")]
        TaxNo,

        [LexiconDescription(963, "Country")]
        [ExampleText("Australia")]
        Country,

        [LexiconDescription(8482, "Street2")]
        Street2,

        [LexiconDescription(6879, "Account No")]
        AccountNo,

        [LexiconDescription(8450, "Customer Type")]
        CustomerType,

        [LexiconDescription(338, "Tax Code")]
        TaxCode,

        [LexiconDescription(8483, "Contact Method")]
        ContactMethod,

        [LexiconDescription(8484, "Privacy Auth")]
        [ExampleText("Yes")]
        PrivacyAuth,

        [LexiconDescription(8485, "Vehicle Owner Details")]
        VehicleOwnerDetails,

        [LexiconDescription(8486, "Owner Type")]
        OwnerType,

        [LexiconDescription(8461, "Lease Approval Number")]
        LeaseApprovalNumber,

        [LexiconDescription(1685, "Contact Name")]
        [ExampleText("John Smith")]
        ContactName,

        /// <summary>
        /// Vehicle_Details and VehicleDetails share lexicon id 3927 and the text "Vehicle Details",
        /// so both show the same label. They differ only in name and in VehicleDetails having a
        /// sample.
        /// </summary>
        [LexiconDescription(3927, "Vehicle Details")]
        Vehicle_Details,

        [LexiconDescription(221, "Rego")]
        [ExampleText("RUD001")]
        Rego,

        /// <summary>
        /// Vin shares lexicon id 299 with VIN, so the two cannot be told apart by id. Only their
        /// fallback text differs, by letter case.
        /// </summary>
        [LexiconDescription(299, "Vin")]
        [ExampleText("6T172XK200X870623")]
        Vin,

        [LexiconDescription(596, "Build Date")]
        [ExampleText("200108")]
        BuildDate,

        [LexiconDescription(3927, "Vehicle Details")]
        [ExampleText("Camry Touring Wagon V6 Automatic")]
        VehicleDetails,

        [LexiconDescription(7096, "Odometer")]
        [ExampleText("9812")]
        Odometer,

        [LexiconDescription(8487, "Model Special1")]
        [ExampleText("2:00PM")]
        ModelSpecial1,

        [LexiconDescription(8454, "Registration Date")]
        [ExampleText("20101007")]
        RegistrationDate,

        [LexiconDescription(8488, "Warranty Start Date")]
        [ExampleText("20101011")]
        WarrantyStartDate,

        [LexiconDescription(8457, "Last Mot Date")]
        [ExampleText("20101011")]
        LastMotDate,

        [LexiconDescription(8458, "Next Mot Date")]
        [ExampleText("20101011")]
        NextMotDate,

        [LexiconDescription(8459, "Last Exhaust Gas Inspection Date")]
        [ExampleText("20101011")]
        LastExhaustGasInspectionDate,

        [LexiconDescription(8460, "Next Exhaust Gas Inspection Date")]
        [ExampleText("20101011")]
        NextExhaustGasInspectionDate,

        [LexiconDescription(8489, "Vehicle Details Extended")]
        VehicleDetailsExtended,

        [LexiconDescription(6351, "Model Code")]
        [ExampleText("8VK69")]
        ModelCode,

        [LexiconDescription(660, "Series")]
        [ExampleText("VZ")]
        Series,

        [LexiconDescription(8455, "Date Range")]
        [ExampleText("06/2004 – 06/2006")]
        DateRange,

        [LexiconDescription(595, "Body Style")]
        [ExampleText("4DRSEDAN")]
        BodyStyle,

        [LexiconDescription(615, "Drive")]
        [ExampleText("Rear Wheel")]
        Drive,

        [LexiconDescription(348, "Transmission")]
        [ExampleText("Automatic")]
        Trans,

        [LexiconDescription(1023, "Engine Code")]
        [ExampleText("LY7")]
        EngCode,

        [LexiconDescription(8447, "Trans Code")]
        [ExampleText("M82")]
        TransCode,

        [LexiconDescription(3689, "Vehicle Type")]
        [ExampleText("CAR")]
        VehicleType,

        [LexiconDescription(8490, "Technical Description")]
        [ExampleText("VZ Commodore SV6Sedan3.6 Lt V6 5 Spd Automatic")]
        TechnicalDescription,

        [LexiconDescription(8453, "Job Details")]
        JobDetails,

        [LexiconDescription(8449, "Operation Code")]
        [ExampleText("S15")]
        OperationCode,

        [LexiconDescription(8491, "Operation Labour Time")]
        [ExampleText("0.5")]
        OperationLabourTime,

        [LexiconDescription(1120, "Labour Rate")]
        [ExampleText("RETAIL")]
        LabourRate,

        [LexiconDescription(8492, "Labour Price")]
        [ExampleText("37.5")]
        LabourPrice,

        /// <summary>
        /// This sample is a fraction: 0.1 is the same rate that TaxPercentage writes as 10.00.
        /// </summary>
        [LexiconDescription(8493, "Tax Rate Percent")]
        [ExampleText("0.1")]
        TaxRatePercent,

        [LexiconDescription(8494, "Labour Price Data")]
        [ExampleText("37.5")]
        LabourPriceData,

        [LexiconDescription(8444, "Warranty Code")]
        [ExampleText("N/A")]
        WarrantyCode,

        [LexiconDescription(8495, "Job Number")]
        [ExampleText("1")]
        JobNumber,

        [LexiconDescription(2118, "Dms Code")]
        [ExampleText("T")]
        DmsCode,

        [LexiconDescription(8496, "Labour Code")]
        [ExampleText("T")]
        LabourCode,

        [LexiconDescription(8497, "Desc Code")]
        [ExampleText("2247")]
        DescCode,

        /// <summary>
        /// The double-underscore suffix is what keeps these members apart, because their labels
        /// repeat. Id 271 "Tax" and id 8498 "Total Inc Tax" each sit on the JobDetails,
        /// PartsDetails, SubletDetails and SundryDetails variants as well as on the unsuffixed Tax
        /// and TotalIncTax. A label therefore cannot be mapped back to a single member.
        /// </summary>
        [LexiconDescription(8498, "Total Inc Tax")]
        TotalIncTax__JobDetails,

        [LexiconDescription(271, "Tax")]
        Tax__JobDetails,

        [LexiconDescription(8499, "Discount Rate")]
        DiscountRate,

        [LexiconDescription(3959, "Difficulty")]
        Difficulty,

        /// <summary>
        /// Warranty_Code shares lexicon id 8444 and its text with WarrantyCode. Only the name and
        /// the sample on WarrantyCode tell them apart.
        /// </summary>
        [LexiconDescription(8444, "Warranty Code")]
        Warranty_Code,

        [LexiconDescription(129, "Code")]
        [ExampleText("09760A00")]
        Code,

        [LexiconDescription(8451, "Nature")]
        [ExampleText("N87")]
        Nature,

        [LexiconDescription(8452, "Cause")]
        [ExampleText("C08")]
        Cause,

        [LexiconDescription(8500, "Job Item")]
        JobItem,

        [LexiconDescription(4733, "Part Details")]
        PartsDetails,

        [LexiconDescription(204, "Price Level")]
        [ExampleText("List ExGST")]
        PriceLevel,

        [LexiconDescription(8502, "Part Cost")]
        [ExampleText("17.2")]
        PartCost,

        [LexiconDescription(271, "Tax")]
        Tax__PartsDetails,

        [LexiconDescription(8498, "Total Inc Tax")]
        TotalIncTax__PartsDetails,

        [LexiconDescription(8503, "Dms Part Rate Code")]
        DmsPartRateCode,

        [LexiconDescription(8504, "Part Rate Code")]
        PartRateCode,

        [LexiconDescription(181, "Part")]
        Part,

        [LexiconDescription(8505, "Part Info")]
        [ExampleText("9091520003 – Filter Sub-Asm Oil")]
        PartInfo,

        [LexiconDescription(8524, "Part Quantity")]
        [ExampleText("1")]
        PartQuantity,

        [LexiconDescription(184, "Part Number")]
        [ExampleText("244102400")]
        PartNumber,

        [LexiconDescription(1235, "Part Desc")]
        [ExampleText("Gasket – Rocker Cover")]
        PartDesc,

        [LexiconDescription(545, "Sub Total")]
        SubTotal,

        [LexiconDescription(271, "Tax")]
        Tax,

        [LexiconDescription(8498, "Total Inc Tax")]
        TotalIncTax,

        [LexiconDescription(2815, "Discount Code")]
        DiscountCode,

        [LexiconDescription(8506, "Discount Group Code")]
        DiscountGroupCode,

        [LexiconDescription(1149, "Brand")]
        Brand,

        [LexiconDescription(8507, "Sublet Details")]
        SubletDetails,

        [LexiconDescription(271, "Tax")]
        Tax__SubletDetails,

        [LexiconDescription(8498, "Total Inc Tax")]
        TotalIncTax__SubletDetails,

        [LexiconDescription(8508, "Sublets")]
        Sublets,

        [LexiconDescription(8509, "Sublet Desc")]
        [ExampleText("Replace Windscreen")]
        SubletDesc,

        [LexiconDescription(8510, "Sublet Quantity")]
        [ExampleText("1")]
        SubletQty,

        [LexiconDescription(8511, "Sublet Item Cost")]
        [ExampleText("300")]
        SubletItemCost,

        [LexiconDescription(8512, "Sublet Tax Range Percent")]
        [ExampleText("0.1")]
        SubletTaxRangePercent,

        [LexiconDescription(8513, "Sundry Details")]
        SundryDetails,

        [LexiconDescription(8514, "Sundry Cost")]
        [ExampleText("19.45")]
        SundryCost,

        [LexiconDescription(271, "Tax")]
        Tax__SundryDetails,

        [LexiconDescription(8498, "Total Inc Tax")]
        TotalIncTax__SundryDetails,

        [LexiconDescription(8515, "Sundry Item")]
        SundryItem,

        [LexiconDescription(8516, "Sundry Info")]
        [ExampleText("OD – Oil Disposal")]
        SundryInfo,

        [LexiconDescription(8517, "Sundry Quantity")]
        [ExampleText("1")]
        SundryQuantity,

        [LexiconDescription(6796, "Sundry Code")]
        [ExampleText("SS")]
        SundryCode,

        [LexiconDescription(8518, "Sundry Description")]
        [ExampleText("Shop Supplies")]
        SundryDesc,

        [LexiconDescription(8519, "Sundry Dms Code")]
        [ExampleText("SS01")]
        SundryDmsCode,

        [LexiconDescription(8520, "Symptom Item")]
        SymptomItem,

        [LexiconDescription(8521, "Symptom Description")]
        [ExampleText("Engine Noise")]
        SymptomDescription,

        [LexiconDescription(8522, "Note Details")]
        NoteDetails,

        [LexiconDescription(8523, "Note Description")]
        [ExampleText("Bring your car for next service and get 10% discount")]
        NoteDescription,
    }
}
