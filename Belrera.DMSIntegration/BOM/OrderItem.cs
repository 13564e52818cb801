namespace Belrera.DMSIntegration.BOM
{
    using System;
    using System.Linq;    
    using System.Xml.Serialization;

    /// <summary>
    /// Target class for XML serialization and deserialization. The most important part of communication.
    /// </summary>
    public class OrderItem
    {
	    #region Private Variables

        /// <summary>
        /// <para>The item type is also a type of the item.</para>
        /// <para>One instance of this enumeration contains boolean information about itself.</para>
        /// <para>You can use enumeration comparison operation to detect the enumerator like in the following example.</para>
        /// <para>if (item.ItemType == OrderItemType.Kit) // item is a Kit</para>
        /// <para>if (item.ItemType == OrderItemType.PROM) // item is a promotion item</para>
        /// </summary>
        private OrderItemType itemType = OrderItemType.Part;

        /// <summary>
        /// Contains info about the value set in the 'Number' element in the XML node.
        /// </summary>
        private string number = string.Empty;

        /// <summary>
        /// Contains info about the value set in the 'FormattedNumber' element in the XML node.
        /// </summary>
        private string formattedNumber = string.Empty;

        /// <summary>
        /// Contains info about the value set in the 'Description' element in the XML node.
        /// </summary>
        private string description = string.Empty;

        /// <summary>
        /// Contains info about the value set in the 'Quantity' element in the XML node.
        /// </summary>
        private double quantityToOrder = 1;

        /// <summary>
        /// Vehicle the OrderItem is sent to.
        /// </summary>
        private Vehicle vehicle;

        /// <summary>
        /// Contains info about the value set in the 'Price' element in the XML node.
        /// Support both (10.22) formats. If the string has several formats, it will be required to set format provider.
        /// </summary>
        private double priceValue;

        /// <summary>
        /// Contains info about the value set in the 'WorkBenchPrice' element in the XML node.
        /// </summary>
        private double netPriceValue;

        /// <summary>
        /// LabourCode.
        /// </summary>
        private string labourCode = null;

        /// <summary>
        /// PriceType.
        /// </summary>
        private string priceType = null;

        private string typeCode;
        private string typeValue;

        /// <summary>
        /// Contains info about the value set in the 'Adjustmnet' element in the XML node.
        /// Support both formats. If the string has several formats, it will be required to set format provider.
        /// </summary>
        private double adjustmentValue = double.NaN;

        /// <summary>
        /// Optional tag.
        /// </summary>
        private double adjustmentAmount = double.NaN;

        /// <summary>
        /// Contains info about the value set in the 'Tax' element in the XML node.
        /// Support both (10.22) formats. If the string has several formats, it will be required to set format provider.
        /// </summary>
        private double taxValue = double.NaN;

        /// <summary>
        /// Optional tag.
        /// </summary>
        private double taxAmount = double.NaN;

        /// <summary>
        /// Contains info about the value set in the 'SurchargePrice' element in the XML node.
        /// Support both (10.22) formats. If the string has several formats, it will be required to set format provider.
        /// </summary>
        private double surchargePrice = double.NaN;

        /// <summary>
        /// Contains info about the value set in the 'SurchargeTax' element in the XML node.
        /// Support both (10.22) formats. If the string has several formats, it will be required to set format provider.
        /// </summary>
        private double surchargeTax = double.NaN;

        /// <summary>
        /// Optional tag.
        /// </summary>
        private double surchargeTaxAmount = double.NaN;

        /// <summary>
        /// Optional tag. 
        /// </summary>
        private double surchargeTotalPrice = double.NaN;

        /// <summary>
        /// Variable for order item.
        /// </summary>
        private double workbenchPrice = double.NaN;

        /// <summary>
        /// Variable for order item.
        /// </summary>
        private double labourTime = double.NaN;

        /// <summary>
        /// Variable for order item.
        /// </summary>
        private double labourRate = double.NaN;

        private string programName = null;
        private string programRegion = null;
        private string dmsPrice = null;
        private double dmsStockOnHand = 0.0;
        private double dmsAdjustmentPercentage = 0;
        private double dmsTaxPercentage = 0;
        private string dmsNumber = null;

        private string callout;

        /// <summary>
        /// Contains info about the 'OrderItems' node inside the item.
        /// </summary>
        private OrderItemCollection orderItems = new OrderItemCollection();
        /// <summary>
        /// Variables for order item.
        /// </summary>
        private string refrenceNumber;
        private string partNumber;
        private string sourceType = null;

        /// <summary>
        /// Null means the current culture for parsing and formatting. XmlSerializer builds items
        /// through the parameterless constructor, so deserialized items parse with the current
        /// culture unless FormatProvider is set before reading.
        /// </summary>
        private IFormatProvider formatProvider;

		#endregion

		#region Constructor

        /// <summary>
        /// Initalizes item with given order (formatprivider is set to null).
        /// </summary>
        public OrderItem()
            : this(string.Empty, string.Empty, 1, double.NaN, OrderItemType.Part, null)
        {
        }

        /// <summary>
        /// This provider is used both by SetByString when parsing and by StringOf when writing, so
        /// it should match the number format of the XML being exchanged.
        /// </summary>
        public OrderItem(IFormatProvider formatProvider)
            : this(string.Empty, string.Empty, 1, double.NaN, OrderItemType.Part, formatProvider)
        {
        }

        /// <summary>
        /// Constructor for OrderItem.
        /// </summary>
        /// <param name="number">A part number. DMS system link relies on it.</param>
        /// <param name="description">A description of the part.</param>
        /// <param name="quantityToOrder">A quantity of the OrderItem.</param>
        /// <param name="priceValue">A price.</param>
        /// <param name="itemType">Part/Kit/Free form, the type of the item; each item can be identified by this aspect, important for conversion to most of the systems. By default, part is used.</param>
        /// <param name="formatProvider"></param>
        public OrderItem(string number, string description, double quantityToOrder, double priceValue, OrderItemType itemType, IFormatProvider formatProvider = null)
        {
            // A fresh collection is created here, so each item owns its own child list even when
            // built through the other constructors.
            this.orderItems = new OrderItemCollection();
            this.number = number;
            this.description = description;
            this.quantityToOrder = quantityToOrder;
            this.priceValue = priceValue;
            this.itemType = itemType;
            this.formatProvider = formatProvider;
            this.adjustmentValue = double.NaN;
            this.taxValue = double.NaN;
        }

		#endregion

		#region Properties

        /// <summary>
        /// Target vehicle of the given item.
        /// </summary>
        [XmlElement(ElementName = "Vehicle")]
        public Vehicle Vehicle
        {
            get { return vehicle; }
            set { vehicle = value; }
        }

        public string Callout
        {
            get { return this.callout; }
            set { this.callout = value; }
        }

        /// <summary>
        /// Marks whether a total is required for the section item.
        /// </summary>
        public bool IsTotalSectionRequired { get; set; }

        /// <summary>
        /// Contains info about the value set in the 'FormattedNumber' element in the XML node; falls back to the number.
        /// </summary>
        [XmlElement(ElementName="FormattedNumber")]
        public string FormattedNumber
        {
            // Because the getter falls back to Number, serialization always writes
            // FormattedNumber, and it equals Number when no formatted value was given.
            get
            {
                if (!string.IsNullOrEmpty(formattedNumber))
                    return formattedNumber;
                else
                    return number;
            }
            set
            {
                formattedNumber = value;
            }
        }

        /// <summary>
        /// Contains info about the value set in the 'Description' element in the XML node.
        /// </summary>
        [XmlElement(ElementName = "Description")]
        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
            }
        }

        /// <summary>
        /// Contains info about the value set in the 'Quantity' element in the XML node.
        /// </summary>
        [XmlElement(ElementName="Quantity")]
        public double QuantityToOrder
        {
            get
            {
                return this.quantityToOrder;
            }
            set
            {
                this.quantityToOrder = value;
            }
        }

        /// <summary>
        /// Contains info about the value set in the 'Number' element in the XML node.
        /// </summary>
        [XmlElement(ElementName="Number")]
        public string Number
        {
            get
            {
                return number;
            }
            set
            {
                number = value;
            }
        }

        /// <summary>
        /// Contains info about the value set in the 'Price' element in the XML node.
        /// Support both (10.22) formats. If the string has several formats, it will be required to set format provider.
        /// </summary>
        [XmlElement(ElementName="Price")]
        public double PriceValue
        {
            get
            {
                return priceValue;
            }
            set
            {
                priceValue = value;
            }
        }
        

        [XmlElement(ElementName="PriceTypes")]
        public string PriceType
        {
            get
            {
                return priceType;
            }
            set
            {
                this.priceType = value;
            }
        }

        /// <summary>
        /// PriceValue for NetPrice.
        /// </summary>
        [XmlElement(ElementName = "WorkBenchPrice")]
        public double NetPriceValue
        {
            get
            {
                return this.netPriceValue;
            }
            set
            {
                this.netPriceValue = value;
            }
        }
                
		/// <summary>
        /// Extended Price, if present.
		/// </summary>
        [XmlElement(ElementName="ExtendedPrice")]
        public string ExtendedPriceString
        {
            // When no extended price was stored, the calculated total is written out. After a
            // round trip it is read back as a fixed value and is no longer recalculated from
            // price, tax or quantity.
            get
            {
                return StringOf(this.ExtendedPrice);
            }
            set
            {
                this.SetByString(value, ref this.workbenchPrice);
            }
        }

        [XmlIgnore]
        public double ExtendedPrice
        {
            get
            {
                // A stored value always wins over the calculation, including a stored zero.
                if (!Double.IsNaN(this.workbenchPrice))
                    return this.workbenchPrice;

                // workbenchPrice is NaN here, so the sum is always computed, with missing parts
                // counted as zero. The surcharge total already includes quantity, so it is added
                // after the multiplication. Example: price 10, adjustment 1, tax 2, quantity 3
                // gives 39; a surcharge total of 6 makes it 45.
                return this.TryCalculateSumAndMultiplyByQuantity(this.workbenchPrice, this.priceValue, this.AdjustmentAmount, this.TaxAmount) + DoubleUtil.NanAsZero(this.SurchargeTotalPrice);
            }
            set
            {
                this.workbenchPrice = value;
            }
        }
        
        /// <summary>
        /// Contains info about the value set in the 'Price' element in the XML node; null is also a legal value.
        /// </summary>
        [XmlIgnore]
        public string Price
        {
            get
            {
                if (formatProvider == null)
                    return priceValue.ToString();
                else
                    return priceValue.ToString(formatProvider);
            }
            set
            {
                // A null or empty string leaves priceValue unchanged, and so does a string that
                // fails to parse.
                if (value != null && value.Length > 0)
                {
                    try 
                    {
                        // This parse uses the current culture. FormatProvider is not consulted
                        // here.
                        priceValue = double.Parse(value, System.Globalization.NumberStyles.Any);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Contains info about the value set in the 'Adjustment' element in the XML node.
        /// Support both (10.22) formats. If the string has several formats, it will be required to set format provider.
        /// </summary>
        [XmlElement(ElementName = "Adjustment")]
        public string Adjustment
        {
            // The "N" format adds group separators and uses the culture's default number of
            // decimal digits, without FormatProvider.
            get { return adjustmentValue.ToString("N"); }
            set
            {
                if (value != null && value.Length > 0)
                {
                    try
                    {
                        this.adjustmentValue = double.Parse(value, System.Globalization.NumberStyles.Any);
                    }
                    catch { }
                }
            }
        }

		[XmlIgnore]
		public double ExcTax
		{
			get
			{
				// PriceValue wins when it is set. Otherwise the price is derived as the extended
				// total minus tax, and a NaN result becomes 0. Example: extended 36 and tax 6 give
				// 30.
				if (!Double.IsNaN(this.PriceValue))
					return this.PriceValue;
				else
					return DoubleUtil.NanAsZero(this.ExtendedPrice - this.TaxAmount);
			}
		}

        /// <summary>
        /// Contains info about the value set in the 'AdjustmentValue' in the XML node; null is also a legal value.
        /// </summary>
        [XmlIgnore]
        public double AdjustmentValue
        {
            get { return adjustmentValue; }
            set { adjustmentValue = value; }
        }

        /// <summary>
        /// When AdjustmentValue is not valid, you can use AdjustmentAmount, 
        /// it will set/retrieve the AdjustmentValue value calculated from the priceValue.
        /// </summary>
        [XmlElement(ElementName="AdjustmentAmount")]
        public string AdjustmentAmountString
        {
            get
            {
                // This writes the amount derived from the percentage when no amount was set, and
                // writes no element when both are missing.
                return StringOf(this.AdjustmentAmount);
            }
            set
            {
                this.SetByString(value, ref this.adjustmentAmount);
            }
        }

        [XmlIgnore]
        public double AdjustmentAmount
        {
            get
            {
                // An explicit amount overrides the percentage. Example: price 50 with adjustment
                // 10 gives 5 per unit, and the result is not multiplied by quantity.
                return this.TryCalculatePercentageAmount(this.priceValue, this.adjustmentValue, this.adjustmentAmount);
            }
            set
            {
                this.adjustmentAmount = value;
            }
        }
        
        /// <summary>
        /// Contains info about the value set in the 'Tax' element in the XML node.
        /// Support both (10.22) formats. If the string has several formats, it will be required to set format provider.
        /// </summary>
        [XmlElement(ElementName="Tax")]
        public string Tax
        {
            get
            {
                if (this.formatProvider == null)
                    return DoubleUtil.NanAsZero(this.taxValue).ToString("N");
                else
                    return DoubleUtil.NanAsZero(this.taxValue).ToString("N", this.formatProvider);
            }
            set
            {
                if (value != null && value.Length > 0)
                {
                    try
                    {
                        this.taxValue = double.Parse(value, System.Globalization.NumberStyles.Any);
                    }
                    catch { }
                }
            }
        }

        /// <summary>
        /// Contains info about the value set in the 'TaxValue' in the XML node; null is also a legal value.
        /// </summary>
        [XmlIgnore]
        public double TaxValue
        {
            get
            {
                return this.taxValue;
            }
            set
            {
                this.taxValue = value;
            }
        }
		
        /// <summary>
        /// When TaxValue is not valid, you can use TaxAmount, 
        /// it will set/retrieve the tax amount calculated from the priceValue.
        /// </summary>
        [XmlElement(ElementName="TaxAmount")]
        public string TaxAmountString
        {
            get
            {
                return StringOf(this.TaxAmount);
            }
            set
            {
                this.SetByString(value, ref this.taxAmount);
            }
        }

        [XmlIgnore]
        public double TaxAmount
        {
            get
            {
                // Same rule as AdjustmentAmount. Example: price 40 with tax 25 gives 10 per unit.
                return this.TryCalculatePercentageAmount(this.priceValue, this.taxValue, this.taxAmount);
            }
            set
            {
                this.taxAmount = value;
            }
        }

        /// <summary>
        /// Precedence is amount first, then percentage of the base, then NaN when neither is known.
        /// A NaN base with a known percentage also yields NaN.
        /// </summary>
        private double TryCalculatePercentageAmount(double baseValue, double percentageValue, double amountValue)
        {
            if (!Double.IsNaN(amountValue))
                return amountValue;

            if (!Double.IsNaN(percentageValue))
                return (baseValue * percentageValue / 100.0);

            return Double.NaN;
        }

        /// <summary>
        /// Contains info about the value set in the 'SurchargePrice' element in the XML node.
        /// Support both (10.22) formats. If the string has several formats, it will be required to set format provider.
        /// </summary>
        [XmlElement(ElementName="SurchargePrice")]
        public string SurchargePriceString
        {
            get
            {
                // This reads the raw field, so an unset surcharge writes no element, while
                // SurchargePrice reports it as 0.
                return StringOf(this.surchargePrice);
            }
            set
            {
                this.SetByString(value, ref this.surchargePrice);
            }
        }

        [XmlIgnore]
        public double SurchargePrice
        {
            get
            {
                // Callers see 0 for a missing surcharge, but the field stays NaN, so the string
                // form and the tax calculation can still tell that it is missing.
                return (Double.IsNaN(this.surchargePrice)) ? 0.0 : this.surchargePrice;
            }
            set
            {
                this.surchargePrice = value;
            }
        }

        [XmlElement(ElementName="SurchargeTax")]
        public string SurchargeTaxString
        {
            get
            {
                return StringOf(this.surchargeTax);
            }
            set
            {
                this.SetByString(value, ref this.surchargeTax);
            }
        }

        [XmlIgnore]
        public double SurchargeTax
        {
            get
            {
                return (Double.IsNaN(this.surchargeTax)) ? 0.0 : this.surchargeTax;
            }
            set
            {
                this.surchargeTax = value;
            }
        }

        [XmlElement(ElementName = "SurchargeTaxAmount")]
        public string SurchargeTaxAmountString
        {
            get
            {
                return StringOf(this.SurchargeTaxAmount);
            }
            set
            {
                this.SetByString(value, ref this.surchargeTaxAmount);
            }
        }

        [XmlIgnore]
        public double SurchargeTaxAmount
        {
            get
            {
                // The base here is the raw field, not SurchargePrice. With no surcharge price, a
                // surcharge tax percentage gives NaN rather than 0.
                return this.TryCalculatePercentageAmount(this.surchargePrice, this.surchargeTax, this.surchargeTaxAmount);
            }
            set
            {
                this.surchargeTaxAmount = value;
            }
        }

        [XmlElement(ElementName = "SurchargeTotalPrice")]
        public string SurchargeTotalPriceString
        {
            get
            {
                return StringOf(this.SurchargeTotalPrice);
            }
            set
            {
                this.SetByString(value, ref this.surchargeTotalPrice);
            }
        }

        [XmlIgnore]
        public double SurchargeTotalPrice
        {
            get
            {
                // Example: surcharge 20 plus surcharge tax 3 at quantity 2 gives 46. A stored
                // surchargeTotalPrice is returned unchanged and is not scaled by quantity.
                return this.TryCalculateSumAndMultiplyByQuantity(this.surchargeTotalPrice, this.SurchargePrice, this.SurchargeTaxAmount);
            }
            set
            {
                this.surchargeTotalPrice = value;
            }
        }

        [XmlElement(ElementName="LabourTime")]
        public string LabourTimeString
        {
            get
            {
                return StringOf(this.labourTime);
            }
            set
            {
                this.SetByString(value, ref this.labourTime);
            }
        }

        [XmlIgnore]
        public double LabourTime
        {
            get
            {
                // NaN means the value never arrived. It is reported as 0 but written as no
                // element.
                return (Double.IsNaN(this.labourTime)) ? 0.0 : this.labourTime;
            }
            set
            {
                this.labourTime = value;
            }
        }

        [XmlElement(ElementName="LabourCode")]
        public string LabourCode
        {
            get
            {
                return this.labourCode;
            }
            set
            {
                this.labourCode = value;
            }
        }

        [XmlElement(ElementName="LabourRate")]
        public string LabourRateString
        {
            get
            {
                return StringOf(this.labourRate);
            }
            set
            {
                this.SetByString(value, ref this.labourRate);
            }
        }

        [XmlIgnore]
        public double LabourRate
        {
            get
            {
                return (Double.IsNaN(this.labourRate)) ? 0.0 : this.labourRate;
            }
            set
            {
                this.labourRate = value;
            }
        }

        [XmlElement(ElementName="TypeCode")]
        public string TypeCode
        {
            get
            {
                return this.typeCode;
            }
            set
            {
                this.typeCode = value;
            }
        }

        [XmlElement(ElementName="TypeValue")]
        public string TypeValue
        {
            get
            {
                return this.typeValue;
            }
            set
            {
                this.typeValue = value;
            }
        }

        
        [XmlElement(ElementName="ProgramName")]
        public string ProgramName
        {
            get
            {
                return this.programName;
            }
            set
            {
                this.programName = value;
            }
        }

        [XmlElement(ElementName = "sourcetype")]
        public string SourceType
        {
            get
            {
                return this.sourceType;
            }
            set
            {
                this.sourceType = value;
            }
        }

        [XmlElement(ElementName="ProgramRegion")]
        public string ProgramRegion
        {
            get
            {
                return this.programRegion;
            }
            set
            {
                this.programRegion = value;
            }
        }

        /// <summary>
        /// Any stored value is returned as is. Otherwise the parts are summed with NaN parts
        /// counted as zero, so all-NaN parts give 0, not NaN.
        /// </summary>
        private double TryCalculateSum(double realValue, params double[] subItems)
        {
            if (Double.IsNaN(realValue))
                return ((subItems.Select(item => (Double.IsNaN(item)) ? 0.0 : item)).Sum());

            return realValue;
        }

        /// <summary>
        /// This is the same as TryCalculateSum but scales the sum by quantityToOrder. Example:
        /// parts 10 and 2 at quantity 3 give 36. A quantity of 0 makes any computed total 0.
        /// </summary>
        private double TryCalculateSumAndMultiplyByQuantity(double realValue, params double[] subItems)
        {
            if (Double.IsNaN(realValue))
                return ((subItems.Select(item => (Double.IsNaN(item)) ? 0.0 : item)).Sum()) * this.quantityToOrder;

            return realValue;
        }

        /// <summary>
        /// Returning null for NaN makes XmlSerializer leave the element out, so missing values stay
        /// missing after a round trip instead of becoming "NaN" text.
        /// </summary>
        private string StringOf(double value)
        {
            if (Double.IsNaN(value) == false)
            {
                if (this.formatProvider == null)
                    return value.ToString();
                else
                    return value.ToString(this.formatProvider);
            }

            return null;
        }

        /// <summary>
        /// A null or empty input, or any parse failure, leaves the slot at its prior value, which
        /// keeps NaN as "absent". NumberStyles.Any accepts currency symbols, thousands separators,
        /// parentheses and exponents.
        /// </summary>
        private void SetByString(string value, ref double slot)
        {
            if (value != null && value.Length > 0)
            {
                try
                {
                    slot = (formatProvider != null) ? double.Parse(value, System.Globalization.NumberStyles.Any, this.formatProvider) : double.Parse(value, System.Globalization.NumberStyles.Any);
                }
                catch { }
            }
        }

        public string RefrenceNumber
        {
            get
            {
                return this.refrenceNumber;
            }
            set
            {
                this.refrenceNumber = value;
            }
        }

        public string PartNumber
        {
            get
            {
                return this.partNumber;
            }
            set
            {
                this.partNumber = value;
            }
        }

        /// <summary>
        /// Contains info about the ItemType, the element in the XML node.
        /// </summary>
        [XmlElement(ElementName="ItemType")]
        public OrderItemType ItemType
        {
            get
            {
                return itemType;
            }
            set
            {
                itemType = value;
            }
        }

        public string DMSNumber
        {
            get { return this.dmsNumber; }
            set { this.dmsNumber = value; }
        }


        [XmlElement(ElementName = "DMSPrice")]
        public string DMSPrice
        {
            get { return this.dmsPrice; }
            set { this.dmsPrice = value; }
        }

        [XmlElement(ElementName = "DMSStockOnHand")]
        public double DMSStockOnHand
        {
            get { return this.dmsStockOnHand; }
            set { this.dmsStockOnHand = value; }
        }

        public double DMSAdjustmentPercentage
        {
            get { return this.dmsAdjustmentPercentage; }
            set { this.dmsAdjustmentPercentage = value; }
        }

        public double DMSTaxPercentage
        {
            get { return this.dmsTaxPercentage; }
            set { this.dmsTaxPercentage = value; }
        }

        /// <summary>
        /// Contains info about the OrderItems item in the XML node.
        /// </summary>
        [XmlElement(ElementName="OrderItems")]
        public OrderItemCollection OrderItems
        {
            get { return this.orderItems; }
            set { this.orderItems = value; }
        }

        [XmlIgnore]
        public IFormatProvider FormatProvider
        {
            get
            {
                return this.formatProvider;
            }
            set
            {
                this.formatProvider = value;
            }
        }

        #endregion

        /// <summary>
        /// Sums the prices in orderitemcollection, overwrites the result item values.
        /// </summary>
        /// <param name="orderItems"></param>
        /// <param name="result"></param>
        public static void SumPrices(OrderItemCollection orderItems, OrderItem result)
        {
            // Every slot is set to 0 rather than NaN, so the getters return the stored running
            // totals instead of deriving them from percentages, price or quantity. Without the
            // ExtendedPrice reset, the sum would start from a calculated total.
            result.PriceValue = result.TaxAmount = result.AdjustmentAmount = result.SurchargePrice = result.SurchargeTaxAmount = result.ExtendedPrice = 0.0;

            foreach (OrderItem item in orderItems)
            {
                // Price, tax, adjustment and surcharge amounts are per unit, so each is scaled by
                // the item's quantity. Example: price 10 at quantity 3 adds 30.
                result.PriceValue += DoubleUtil.NanAsZero(item.PriceValue) * item.QuantityToOrder;
                result.TaxAmount += DoubleUtil.NanAsZero(item.TaxAmount) * item.QuantityToOrder;
                result.AdjustmentAmount += DoubleUtil.NanAsZero(item.AdjustmentAmount) * item.QuantityToOrder;
                result.SurchargePrice += DoubleUtil.NanAsZero(item.SurchargePrice) * item.QuantityToOrder;
                result.SurchargeTaxAmount += DoubleUtil.NanAsZero(item.SurchargeTaxAmount) * item.QuantityToOrder;
                // ExtendedPrice already includes quantity, so it is added without scaling, to
                // avoid counting quantity twice.
                result.ExtendedPrice += DoubleUtil.NanAsZero(item.ExtendedPrice);                
            }
        }
    }
}
