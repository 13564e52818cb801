/*
 * Converts an Order into an XmlDocument rooted at DMSItemsOrder. The output holds root attributes,
 * then one element per order item, then a GrandTotalShoppingList block. Items are first grouped by
 * TryGroupSectionItems, and each item's type selects a builder from a static map in ItemBuilder;
 * unmapped types produce nothing. Builders write common fields, prices and type-specific fields in
 * a fixed order. Section and menu builders recurse into child items through the same map. Values
 * that are NaN, null or empty are mostly left out, though some container elements are written even
 * when they end up empty.
 */
using Belrera.DMSIntegration.BOM;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace Belrera.DMSIntegration.WebServices.LanromexEurope
{
    /// <summary>
    /// convert an order to xml as Lanromex legacy defined.
    /// </summary>
    public class LanromexOrderTransferMessageBuilder: ILanromexMessageBuilder<Order>
    {
        
        /// <summary>
        /// build an order message complicant to Legacy Lanromex XML-message-definition
        /// </summary>
        /// <param name="dmsiObject"></param>
        /// <returns></returns>
        public XmlDocument Build(Order dmsiObject)
        {
            var lanromexOrderXml = new XmlDocument();

            var orderWithSectionSplitItems = dmsiObject.TryGroupSectionItems();

            // Must run first: it loads the root element into the still-empty document, and every
            // later step appends to the element it returns.
            var rootNode = BuildRootLevelElements(orderWithSectionSplitItems,lanromexOrderXml);

            // Items are appended before the grand totals, so GrandTotalShoppingList ends up as the
            // root's last child.
            BuildOrderItems(orderWithSectionSplitItems.OrderItems, rootNode);

            BuildGrandTotals(orderWithSectionSplitItems, rootNode);

            return lanromexOrderXml;
        }

        private XmlElement BuildRootLevelElements(Order order, XmlDocument lanromexXml)
        {
            // LoadXml replaces any existing content of the document with a bare root element.
            lanromexXml.LoadXml("<DMSItemsOrder/>");
            var rootNode = lanromexXml.DocumentElement;

            // Market and Currency are left out when null or empty, because TryAddAttribute skips
            // empty values by default.
            TryAddAttribute(rootNode, "Market", order.MarketName);
            TryAddAttribute(rootNode, "Currency", order.CurrencyCode);

            return rootNode;
        }

        /// <summary>
        /// Base of the per-type builders. Create asks CreateItemOnly for the item's element, fills
        /// it with Build and only then appends it to the parent; a null element makes the item be
        /// skipped without error.
        /// </summary>
        private abstract class ItemBuilder
        {
            /// <summary>
            /// Static fields initialise in textual order, so these instances must stay declared
            /// above _ItemBuildMap; if they were moved below it, the map would be filled with
            /// nulls.
            /// </summary>
            protected static readonly ItemBuilder _LabourItem = new LabourItemBuilder();
            protected static readonly ItemBuilder _FluidItem = new FluidItemBuilder();
            protected static readonly ItemBuilder _MenuItem = new MenuItemBuilder();
            protected static readonly ItemBuilder _PartItem = new PartItemBuilder();
            protected static readonly ItemBuilder _SectionItem = new SectionItemBuilder();
          
            /// <summary>
            /// Several types share one builder instance, e.g. Part, TradeItem, MerchandiseItem and
            /// CollectionItem all become PartItem elements. FixedPriceLabour and FlyWheelUnbalance
            /// are mapped to the fluid builder.
            /// </summary>
            static readonly Dictionary<OrderItemType, ItemBuilder> _ItemBuildMap = new Dictionary<OrderItemType, ItemBuilder>()
            {
                { OrderItemType.FixedPriceLabour, _FluidItem },
                { OrderItemType.Fluid, _FluidItem },
                { OrderItemType.FlyWheelUnbalance, _FluidItem },
                { OrderItemType.FixedValueFixedTimeLabour, _LabourItem },
                { OrderItemType.FixedValueLabour, _LabourItem },
                { OrderItemType.RateTimeLabour, _LabourItem },
                { OrderItemType.TimeCategoryLabour, _LabourItem },
                { OrderItemType.Menu, _MenuItem },
                { OrderItemType.Part, _PartItem },
                { OrderItemType.TradeItem, _PartItem },
                { OrderItemType.MerchandiseItem, _PartItem },
                { OrderItemType.CollectionItem, _PartItem },
                { OrderItemType.SECT, _SectionItem },
            };

            /// <summary>
            /// Returns null for types absent from the map instead of throwing, and callers use ?.
            /// or a cast check to skip such items.
            /// </summary>
            public static ItemBuilder GetBulider(OrderItemType orderItemType)
            {
                ItemBuilder outValue;
                _ItemBuildMap.TryGetValue(orderItemType, out outValue);
                return outValue;
            }


            public void Create(OrderItem orderItem, XmlElement parent)
            {
                var rootNode = CreateItemOnly(orderItem, parent);
                if (rootNode == null)
                    return;
                Build(orderItem, rootNode);
                parent.AppendChild(rootNode);
            }

            /// <summary>
            /// Default naming uses the ItemName of the builder for the item's own type, e.g. a Part
            /// item gives PartItem. Returns null when the type is unmapped or its builder is not a
            /// NormalItemBuilder.
            /// </summary>
            protected virtual XmlElement CreateItemOnly(OrderItem orderItem, XmlElement parent)
            {
                var builder = GetBulider(orderItem.ItemType) as NormalItemBuilder;
                if (builder == null)
                    return null;
                return parent.OwnerDocument.CreateElement(builder.ItemName);
            }

            /// <summary>
            /// Used for the nested items of menus and sections. Unlike the outer class's
            /// BuildOrderItems, it sets neither IsTotalSectionRequired nor FormatProvider, so child
            /// items keep the values they already carry.
            /// </summary>
            protected virtual void BuildOrderItems(OrderItemCollection orderItems, XmlElement lanromexXml)
            {
                foreach (var item in orderItems)
                    GetBulider(item.ItemType)?.Create(item, lanromexXml);
            }

            protected abstract void Build(OrderItem orderItem, XmlElement lanromexXml);
        }
        /// <summary>
        /// Shared layout for leaf items. RootName names a section's wrapper element, ItemName names
        /// each item element, and ItemNumberName names the element that holds the item number.
        /// </summary>
        private abstract class NormalItemBuilder : ItemBuilder
        {
            public NormalItemBuilder(string rootName, string itemName = null, string itemNumberName = null )
            {
                RootName = rootName;
                // With no explicit itemName, the element name is rootName plus Item, e.g. Menu
                // gives MenuItem and Labour gives LabourItem.
                ItemName = itemName ?? (rootName + "Item");
                ItemNumberName = itemNumberName;
            }

            public string RootName { get; }

            public string ItemName { get; }

            public string ItemNumberName { get; }

            /// <summary>
            /// The steps run in this order, which fixes the order of child elements: the Type
            /// attribute and number first, then prices, then type-specific fields.
            /// </summary>
            protected override void Build(OrderItem orderItem, XmlElement lanromexXml)
            {
                BuildCommonFields(orderItem, lanromexXml);
                BuildPrices(orderItem, lanromexXml);
                BuildTypeSpecificFields(orderItem, lanromexXml);
            }

            protected void BuildCommonFields(OrderItem orderItem, XmlElement lanromexXml)
            {
                TryAddAttribute(lanromexXml, "Type", orderItem.SourceType);
                BuildItemNumberName(orderItem, lanromexXml);
            }

            /// <summary>
            /// Writes Surcharge, then ItemTotal and Price, then Tax. Surcharge and Tax are appended
            /// even when none of their inner values are present.
            /// </summary>
            protected virtual void BuildPrices(OrderItem orderItem, XmlElement lanromexXml)
            {
                TryAddSurchage(orderItem, lanromexXml);
                TryAddPrice(orderItem, lanromexXml);
                TryAddTax(orderItem, lanromexXml);
            }

            protected void TryAddPrice(OrderItem orderItem, XmlElement lanromexXml)
            {
                TryAddElement(lanromexXml, "ItemTotal", orderItem.ExtendedPriceString);
                TryAddElement(lanromexXml, "Price", orderItem.PriceValue.NanAsZero(), orderItem.FormatProvider);
            }

            protected void TryAddTax(OrderItem orderItem, XmlElement lanromexXml)
            {
                var taxNode = lanromexXml.OwnerDocument.CreateElement("Tax");
                TryAddElement(taxNode, "Value", orderItem.TaxAmount.NanAsNull(orderItem.FormatProvider));// legacy middleware not accepts display format "#" .
                TryAddElement(taxNode, "Rate", orderItem.TaxValue.NanAsNull(orderItem.FormatProvider));
                lanromexXml.AppendChild(taxNode);
            }

            protected void TryAddSurchage(OrderItem orderItem, XmlElement lanromexXml)
            {
                var surchargeNode = lanromexXml.OwnerDocument.CreateElement("Surcharge");

                TryAddElement(surchargeNode, "SurchargeTotal", orderItem.SurchargeTotalPriceString);
                TryAddElement(surchargeNode, "Price", orderItem.SurchargePriceString);

                var taxNode = lanromexXml.OwnerDocument.CreateElement("Tax");
                TryAddElement(taxNode, "Value", orderItem.SurchargeTaxAmount.NanAsNull(orderItem.FormatProvider));
                TryAddElement(taxNode, "Rate", orderItem.SurchargeTax.NanAsNull(orderItem.FormatProvider));
                surchargeNode.AppendChild(taxNode);

                lanromexXml.AppendChild(surchargeNode);
            }

            /// <summary>
            /// A non-empty Number wins; otherwise PartNumber is written. If both are null or empty,
            /// no number element is added.
            /// </summary>
            protected virtual void BuildItemNumberName(OrderItem orderItem, XmlElement lanromexXml)
            {
                if (!string.IsNullOrEmpty(orderItem.Number))
                    TryAddElement(lanromexXml, ItemNumberName, orderItem.Number);
                else
                    TryAddElement(lanromexXml, ItemNumberName, orderItem.PartNumber);
            }

            protected virtual void BuildTypeSpecificFields(OrderItem item, XmlElement lanromexXml) { }

        }

        private class PartItemBuilder : NormalItemBuilder
        {
            public PartItemBuilder() : base("Part", "PartItem", "SPN") { }

            protected override void BuildTypeSpecificFields(OrderItem item, XmlElement lanromexXml)
            {
                // F2 writes two decimals with the item's FormatProvider, which is invariant for
                // top-level items, e.g. a quantity of 3 becomes 3.00.
                TryAddElement(lanromexXml, "Quantity", item.QuantityToOrder, "F2", item.FormatProvider);
            }
        }
        private class MenuItemBuilder : NormalItemBuilder
        {
            public MenuItemBuilder() : base("Menu", null, "FCJ") { }

            /// <summary>
            /// Child items are regrouped with TryGroupSectionItems(false) and written inside the
            /// menu element, after its own fields and prices.
            /// </summary>
            protected override void Build(OrderItem orderItem, XmlElement lanromexXml)
            {
                base.Build(orderItem, lanromexXml);

                BuildOrderItems(orderItem.OrderItems.TryGroupSectionItems(false),lanromexXml);
            }

            /// <summary>
            /// Replaces the default price layout, so menus get no Surcharge or Tax elements. They
            /// get ItemTotal plus an FCJPrice element whose IncTax repeats the extended price
            /// string.
            /// </summary>
            protected override void BuildPrices(OrderItem orderItem, XmlElement lanromexXml)
            {
                TryAddElement(lanromexXml, "ItemTotal", orderItem.ExtendedPriceString);
                var priceNode = lanromexXml.OwnerDocument.CreateElement("FCJPrice");
                // skipEmpty false keeps the Type attribute even when PriceType is null or empty.
                TryAddAttribute(priceNode, "Type", orderItem.PriceType, skipEmpty:false);
                TryAddElement(priceNode, "IncTax", orderItem.ExtendedPriceString);
                TryAddElement(priceNode, "ExcTax", orderItem.ExcTax,orderItem.FormatProvider);

                var programNode = lanromexXml.OwnerDocument.CreateElement("Program");
                // Program is appended even when it stays empty; Name and Region are only filled
                // when at least one of them has a value.
                if (!string.IsNullOrEmpty(orderItem.ProgramName) || !string.IsNullOrEmpty(orderItem.ProgramRegion))
                {
                    TryAddElement(programNode, "Name", orderItem.ProgramName);
                    TryAddElement(programNode, "Region", orderItem.ProgramRegion);
                }
                priceNode.AppendChild(programNode);
      
                lanromexXml.AppendChild(priceNode);
            }
        }

        private class FluidItemBuilder : NormalItemBuilder
        {
            public FluidItemBuilder() : base("Fluids", "FluidItem", "FLD") { }

            protected override void BuildTypeSpecificFields(OrderItem item, XmlElement lanromexXml)
            {
                // The TypeCode block is written only when a code is present; its Value child is
                // still skipped when TypeValue is empty.
                if (!string.IsNullOrEmpty(item.TypeCode))
                {
                    var codeNode = lanromexXml.OwnerDocument.CreateElement("TypeCode");
                    TryAddElement(codeNode, "Code", item.TypeCode);
                    TryAddElement(codeNode, "Value", item.TypeValue);
                    lanromexXml.AppendChild(codeNode);
                }

                // Unlike parts, the fluid quantity has no fixed format string and uses only the
                // item's format provider.
                TryAddElement(lanromexXml, "Quantity", item.QuantityToOrder, item.FormatProvider);
            }
        }

        private class LabourItemBuilder : NormalItemBuilder
        {
            /// <summary>
            /// No item number element name is set here, because the override below writes the
            /// number as a LON structure.
            /// </summary>
            public LabourItemBuilder() : base("Labour", null, null) { }

            protected override void BuildItemNumberName(OrderItem item, XmlElement parent)
            {
                // Uses the same Number-then-PartNumber choice as the base. The value is split on
                // '|' into up to three positional parts: "A|B|C" gives LON10=A, LON11=B and
                // LON14=C. "A||C" gives LON10=A and LON14=C, since empty parts are skipped but
                // positions are kept. Segments after the third are ignored.
                var itemno = string.IsNullOrEmpty(item.Number) ? item.PartNumber : item.Number;

                var ilon = itemno?.Split('|');

                // Only a null number leaves out the LON element. An empty string still splits into
                // one empty part, so an empty LON element is appended.
                if (ilon == null)
                    return;

                var lonNode =  parent.OwnerDocument.CreateElement("LON");
                parent.AppendChild(lonNode);

                if (ilon.Length < 1)
                    return;
                TryAddElement(lonNode, "LON10", ilon[0]);

                if (ilon.Length < 2)
                    return;
                TryAddElement(lonNode, "LON11", ilon[1]);

                if (ilon.Length < 3)
                    return;
                TryAddElement(lonNode, "LON14", ilon[2]);
            }

            protected override void BuildTypeSpecificFields(OrderItem item, XmlElement parent)
            {
                // Time comes before Complexity, and Complexity is appended even when both Code and
                // Rate are empty.
                TryAddElement(parent, "Time", item.LabourTimeString);
                var complexityNode = parent.OwnerDocument.CreateElement("Complexity");
                TryAddElement(complexityNode, "Code", item.LabourCode);
                TryAddElement(complexityNode, "Rate", item.LabourRateString);
                parent.AppendChild(complexityNode);
            }
        }

        /// <summary>
        /// Writes a section as a wrapper element named after the kind of its child items. The
        /// wrapper holds an Items element with the children and, when requested, a Totals element.
        /// </summary>
        private class SectionItemBuilder : ItemBuilder
        {
            protected override XmlElement CreateItemOnly(OrderItem item, XmlElement parent)
            {
                var builder = GetSubItemBuilder(item);
                if (builder == null)
                    return null; 
                return parent.OwnerDocument.CreateElement(builder.RootName);
            }

            private NormalItemBuilder GetSubItemBuilder(OrderItem orderItem)
            {
                // The wrapper name comes from the single distinct child type: a section of only
                // Part items becomes a Part element whose children are PartItem elements. With no
                // children the result is null and the whole section is skipped; two or more types
                // throw BadDataException.
                var itemTypes = orderItem.OrderItems.Select(item => item.ItemType).Distinct().ToList();

                switch (itemTypes.Count)
                {
                    case 0:
                        return null;
                    case 1:
                        return GetBulider(itemTypes[0]) as NormalItemBuilder;
                    default:
                        throw new BadDataException("Cannot have multiple item typs under one section.");
                }
            }

            protected override void Build(OrderItem item, XmlElement lanromexXml)
            {
                BuildSectionItem(item, lanromexXml);

                // The outer BuildOrderItems sets this to true on every top-level item; nested
                // sections keep whatever flag they already have.
                if (item.IsTotalSectionRequired)
                    BuildSectionTotals(item, lanromexXml);
            }

            /// <summary>
            /// Items is appended before it is filled, and the children go through the same type
            /// map, so each becomes e.g. a PartItem under Items.
            /// </summary>
            private void BuildSectionItem(OrderItem item, XmlElement lanromexXml)
            {
                var itemsNode = lanromexXml.OwnerDocument.CreateElement("Items");
                lanromexXml.AppendChild(itemsNode);

                BuildOrderItems(item.OrderItems, itemsNode);
            }

            private void BuildSectionTotals(OrderItem item, XmlElement lanromexXml)
            {
                // The resulting order inside Totals is Price (holding Discount if any),
                // PriceTotal, TaxTotal, SectionTotal. Price is present even when there is no
                // discount.
                var totalsNode = lanromexXml.OwnerDocument.CreateElement("Totals");
      
                var priceNode = lanromexXml.OwnerDocument.CreateElement("Price");
                totalsNode.AppendChild(priceNode);

                lanromexXml.AppendChild(totalsNode);

                // Build Price Total
                TryAddElement(totalsNode, "PriceTotal", item.PriceValue, item.FormatProvider);
                
                // Build Discount on demand.
                if (!double.IsNaN(item.AdjustmentAmount))
                {
                    // The discount block depends only on AdjustmentAmount being a number. Both
                    // figures are written with their sign flipped, e.g. an AdjustmentAmount of -5
                    // gives a Value of 5.
                    var discountNode = lanromexXml.OwnerDocument.CreateElement("Discount");
                    TryAddElement(discountNode, "Rate", -item.AdjustmentValue.NanAsZero(), item.FormatProvider);
                    TryAddElement(discountNode, "Value", -item.AdjustmentAmount.NanAsZero(), item.FormatProvider);
                    priceNode.AppendChild(discountNode);
                }

                // Build tax total
                TryAddElement(totalsNode, "TaxTotal", item.TaxAmount, item.FormatProvider);

                // Build section total
                TryAddElement(totalsNode, "SectionTotal", item.ExtendedPrice, item.FormatProvider);
            }

        }


        /// <summary>
        /// Null or empty values are skipped unless skipEmpty is false, in which case the attribute
        /// is written anyway.
        /// </summary>
        private static void TryAddAttribute(XmlElement parent, string key, string value, bool skipEmpty=true)
        {
            if (string.IsNullOrEmpty(value) && skipEmpty)
                return;

            var attr = parent.OwnerDocument.CreateAttribute(key);
            attr.Value = value;
            parent.Attributes.Append(attr);
        }

        /// <summary>
        /// Top-level dispatch. Before building, each item is marked as needing section totals and
        /// switched to the invariant culture, so numbers use a dot as decimal separator on any
        /// machine. Both properties are set on the item objects themselves.
        /// </summary>
        private void BuildOrderItems(OrderItemCollection orderItems, XmlElement lanromexXml)
        {
            foreach (var item in orderItems)
            {
                item.IsTotalSectionRequired = true;
                item.FormatProvider = CultureInfo.InvariantCulture;  // it is for how number converts to string.
                ItemBuilder.GetBulider(item.ItemType)?.Create(item, lanromexXml);
            }
        }

        private static void TryAddElement<T>(XmlElement parent, string key, double value)
        {
            if (double.IsNaN(value))
                return;
            TryAddElement(parent, key, value.ToString());
        }

        /// <summary>
        /// NaN means no value, so the element is left out. Without a provider, the current culture
        /// formats the number.
        /// </summary>
        private static void TryAddElement(XmlElement parent, string key, double value, IFormatProvider formatProvider = null)
        {
            if (double.IsNaN(value))
                return;
            TryAddElement(parent, key, formatProvider != null ? value.ToString(formatProvider) : value.ToString());
        }

        /// <summary>
        /// Applies the same NaN rule, with a numeric format string such as F2.
        /// </summary>
        private static void TryAddElement(XmlElement parent, string key, double value, string format, IFormatProvider formatProvider = null)
        {
            if (double.IsNaN(value))
                return;
            TryAddElement(parent, key, formatProvider != null ? value.ToString(format, formatProvider) : value.ToString(format));
        }

        /// <summary>
        /// A null value produces no element; anything else is written through ToString.
        /// </summary>
        private static void TryAddElement<T>(XmlElement parent, string key, T value)
        {
            TryAddElement(parent, key, value != null ? value.ToString() : null);
        }

        /// <summary>
        /// Final sink for the other overloads. Whitespace-only text passes the empty check and is
        /// then trimmed, so it yields an empty element rather than no element.
        /// </summary>
        private static void TryAddElement(XmlElement parent, string key, string value)
        {
            // skip empty value when generate XML
            if (string.IsNullOrEmpty(value))
                return;

            var element = parent.OwnerDocument.CreateElement(key);
            element.InnerText = value?.Trim();
            parent.AppendChild(element);
        }

        /// <summary>
        /// Each grand total takes the value set on the order and falls back to the figures that
        /// SumPrices leaves in itemTotals when that value is NaN. For example, with no order
        /// prices, an ExtendedPrice of 120 and a TaxAmount of 20 give PriceExcludingTax 100,
        /// PriceIncludingTax 120 and TaxAmount 20.
        /// </summary>
        private void BuildGrandTotals(Order order, XmlElement lanromexXml)
        {
            var itemTotals = new OrderItem(CultureInfo.InvariantCulture);
            OrderItem.SumPrices(order.OrderItems, itemTotals);

            var grandTotalNode = lanromexXml.OwnerDocument.CreateElement("GrandTotalShoppingList");

            // order total contains surcharge
            var excTax = !double.IsNaN(order.PriceExcludingTax) ? order.PriceExcludingTax : (itemTotals.ExtendedPrice - itemTotals.TaxAmount);
            // If the value is still NaN after the fallback, the element is omitted.
            TryAddElement(grandTotalNode, "PriceExcludingTax", excTax, itemTotals.FormatProvider);

            var incTax = !double.IsNaN(order.PriceIncludingTax) ? order.PriceIncludingTax : itemTotals.ExtendedPrice;
            TryAddElement(grandTotalNode, "PriceIncludingTax", incTax, itemTotals.FormatProvider);

            var taxTotal = !double.IsNaN(order.TaxTotalAmount) ? order.TaxTotalAmount : itemTotals.TaxAmount;
            TryAddElement(grandTotalNode, "TaxAmount", taxTotal, itemTotals.FormatProvider);

            lanromexXml.AppendChild(grandTotalNode);
        }
    }
}
