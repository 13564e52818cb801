/*
 * Wraps a flat list of order items into section (SECT) items, one per item type, each holding that
 * type's items and their summed prices. A list that already holds SECT items is returned
 * unchanged, but only if nothing else sits at its root.
 */
namespace Belrera.DMSIntegration.BOM
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Simple list of OrderItem entries
    /// </summary>
    public class OrderItemCollection : List<OrderItem>
    {
        /// <summary>
        /// Backward compatibility
        /// </summary>
        /// <param name="isTotalSectionRequired"></param>
        /// <returns></returns>
        public OrderItemCollection TryGroupSectionItems(bool isTotalSectionRequired = true)
        {
            var typeBasedDictionary = this.GroupBy<OrderItem, OrderItemType>(item => item.ItemType).ToDictionary(item => item.Key, item => item as IEnumerable<OrderItem>);

            if (typeBasedDictionary.ContainsKey(OrderItemType.SECT))
            {
                // SECT plus any other type at the root is rejected rather than nested again.
                if (typeBasedDictionary.Count > 1)
                    throw new BadDataException("Cannot have SECT item with the other type of items in the root level.");
                else
                    return this;
            }

            OrderItemCollection result = new OrderItemCollection();

            foreach(var pair in typeBasedDictionary)
            {   
                // Quantity 1 lets a later SumPrices over these sections count each section's
                // totals once.
                OrderItem target = new OrderItem { ItemType = OrderItemType.SECT, QuantityToOrder = 1, PriceValue = 0.0, OrderItems = new OrderItemCollection(), IsTotalSectionRequired = isTotalSectionRequired };
                
                target.OrderItems.AddRange(pair.Value);

                // Overwrites the section's totals; for example, two parts priced 10 with
                // quantities 2 and 3 give a PriceValue of 50.
                OrderItem.SumPrices(target.OrderItems, target);

                result.Add(target);
            }

            return result;
        }
    }

}
