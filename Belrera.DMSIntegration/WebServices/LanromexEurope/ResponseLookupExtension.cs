/*
 * Returns the text of the first descendant element whose local name matches a response type.
 * Accepted names are the enum member name, any names in its Alias attribute, and a Result form of
 * every name ending in Return, all compared ignoring case. Each type's name set is built once and
 * cached in a static concurrent dictionary, so later lookups for that type reuse it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Linq;

namespace Belrera.DMSIntegration.WebServices.LanromexEurope
{
    public static class ResponseLookupExtension
    {
        public static string ValueOf(this XElement xml, ResponseType responseType)
        {
            HashSet<string> names = GetElementNameHashSet(responseType);
            // Only LocalName is compared, so namespaces never matter. Descendants runs in document
            // order, so the first match wins, and null comes back when nothing matches.
            return xml.Descendants()
                .Where(element => names.Contains(element.Name.LocalName))
                .Select(element => element.Value)
                .FirstOrDefault();
        }

        private static ConcurrentDictionary<ResponseType, HashSet<string>> NamesMap = new ConcurrentDictionary<ResponseType, HashSet<string>>();

        private static HashSet<string> GetElementNameHashSet(ResponseType responseType)
        {
            return NamesMap.GetOrAdd(responseType, (type) =>
            {
                List<string> items = new List<string>();

                string itemName = type.ToString();
                items.Add(itemName);

                // check for an alias attached to the enumeration type
                AliasAttribute alias = typeof(ResponseType).GetField(itemName)
                    .GetCustomAttributes(typeof(AliasAttribute), false).FirstOrDefault() as AliasAttribute;

                // add aliased names to the list of supported names
                if (alias != null)
                {
                    items.AddRange(alias.Names);
                }

                // we only want distinct, unique names in this hashset for efficiency
                // don't forget case insensitivity
                items.AddRange(items.ToArray().Where(item => item.EndsWith("Return")).Select(item => item.Substring(0, item.Length - "Return".Length) + "Result"));
                // Example: a member named OrderReturn gives both OrderReturn and OrderResult. The
                // set then keeps one entry per name, ignoring case.
                return new HashSet<string>(
                    items.Distinct(StringComparer.OrdinalIgnoreCase), StringComparer.OrdinalIgnoreCase);
            });
        }
    }
}
