using System;
using System.Collections;
using Belrera.DMSIntegration.Data;
using System.Security;
using Belrera.DMSIntegration.BOM;
using System.Xml.XPath;
namespace Belrera.DMSIntegration.WebServices.LanromexEurope
{
    public static class StringReplaceUtil
    {
       
        /// <summary>
        /// Repalce template with the keys
        /// </summary>
        /// <param name="template"></param>
        /// <param name="paramters"></param>
        /// <param name="keys"></param>
        /// <returns></returns>
        public static string ReplaceWithParameters(this string template, Hashtable paramters, params CustomerSearchFields[] keys)
        {
            string replacedString = template;

            // Keys are applied in the order given, so a value containing another key's ${Name}
            // placeholder is expanded by a later key.
            foreach(CustomerSearchFields loopField in keys)
            {
                replacedString = ReplaceWithParameter(replacedString, paramters, loopField);
            }

            return replacedString;
        }

        /// <summary>
        /// Repalce template with the keys
        /// </summary>
        /// <param name="template"></param>
        /// <param name="paramters"></param>
        /// <param name="keys"></param>
        /// <returns></returns>
        public static string ReplaceWithParameters(this string template, Hashtable paramters, params OrderTransferStartFields[] keys)
        {
            string replacedString = template;

            foreach (OrderTransferStartFields loopField in keys)
            {
                replacedString = ReplaceWithParameter(replacedString, paramters, loopField);
            }

            return replacedString;
        }
        /// <summary>
        /// replace template with value in hashtable based on the fieldname
        /// </summary>
        /// <param name="template"></param>
        /// <param name="parameters"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string ReplaceWithParameter(this string template, Hashtable parameters, CustomerSearchFields key)
        {
            // The placeholder is "${" + enum name + "}". A key missing from the table yields null,
            // and String.Replace with null removes the placeholder.
            return ReplaceWithKeyValue(template, key.ToString("F"), parameters[key]?.ToString());
        }

        /// <summary>
        /// replace template with value in hashtable based on the fieldname
        /// </summary>
        /// <param name="template"></param>
        /// <param name="parameters"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string ReplaceWithParameter(this string template, Hashtable parameters, OrderTransferStartFields key)
        {
            return ReplaceWithKeyValue(template, key.ToString("F"), parameters[key]?.ToString());
        }

        /// <summary>
        /// Repalce template with the keys
        /// </summary>
        /// <param name="template"></param>
        /// <param name="paramters"></param>
        /// <param name="keys"></param>
        /// <returns></returns>
        public static string ReplaceWithParameters(this string template, Hashtable paramters, params PartSearchFields[] keys)
        {
            string replacedString = template;

            foreach(PartSearchFields loopField in keys)
            {
                replacedString = ReplaceWithParameter(replacedString, paramters, loopField);
            }

            return replacedString;
        }

        /// <summary>
        /// replace template with value in hashtable based on the fieldname
        /// </summary>
        /// <param name="template"></param>
        /// <param name="parameters"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string ReplaceWithParameter(this string template, Hashtable parameters, PartSearchFields key)
        {
            return ReplaceWithKeyValue(template, key.ToString("F"), parameters[key]?.ToString());
        }

        /// <summary>
        /// Repalce template with the keys
        /// </summary>
        /// <param name="template"></param>
        /// <param name="paramters"></param>
        /// <param name="keys"></param>
        /// <returns></returns>
        public static string ReplaceWithParameters(this string template, Hashtable paramters, params LogOnFields[] keys)
        {
            string replacedString = template;

            foreach(LogOnFields loopField in keys)
            {
                replacedString = ReplaceWithParameter(replacedString, paramters, loopField);
            }

            return replacedString;
        }

        /// <summary>
        /// replace template with value in hashtable based on the fieldname
        /// </summary>
        /// <param name="template"></param>
        /// <param name="parameters"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string ReplaceWithParameter(this string template, Hashtable parameters, LogOnFields key)
        {
            return ReplaceWithKeyValue(template, key.ToString("F"), parameters[key]?.ToString());
        }

        /// <summary>
        /// Used to repalce the field name with the field value in URL
        /// </summary>
        /// <param name="template"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ReplaceWithKeyValue(this string template, string key, string value)
        {
            // A null template returns null. Replacement is ordinal and case-sensitive, hits every
            // occurrence, and inserts the value as given, unescaped.
            return template?.Replace("${" + key + "}", value);
        }


        /// <summary>
        /// Used to repalce the field name with the field value in URL
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="template"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string ReplaceWithKeyValue<T>(this string template, T key, string value) 
        {
            // The key is turned into text by its ToString, so an enum key gives its name; a null
            // key gives "${}".
            return template?.Replace("${" + key + "}", value);
        }

        /// <summary>
        /// Unlike ReplaceWithKeyValue, template and parts must not be null. With no items the
        /// placeholder becomes an empty string.
        /// </summary>
        public static string ReplacePartQueryWithKeyValue(this string template, PartItems parts, PartSearchFields key)
        {
            string replacedString = template;
            //check what parts have been selected so far
            string itemsString = "";
            foreach (PartItem item in parts.Items)
            {
                // Type and ID are XML-escaped because they go inside attribute quotes. For
                // example, number A&B gives <Item Type="..." ID="A&amp;B"/>, and a null Type or
                // Number becomes "".
                itemsString = itemsString + "<Item Type=\"" + SecurityElement.Escape(Convert.ToString(item.Type)) + "\"" +
                    " ID=\"" + SecurityElement.Escape(Convert.ToString(item.Number)) + "\"/>";
            }
            replacedString = replacedString.Replace("${" + key + "}", itemsString);
            return replacedString;
        }

        /// <summary>
        /// Replaces a <![CDATA[ ]]> section in the template with its
        /// escaped content, leaving out a leading XML declaration.
        /// </summary>
        /// <param name="template"></param>
        /// <param name="xmlEncoding">XML</param>
        /// <returns></returns>
        public static string ApplyXMLEncoding(this string template, string xmlEncoding)
        {
            // Only the exact, case-sensitive value "XML" triggers the conversion; any other value
            // returns the template unchanged.
            if (xmlEncoding == "XML")
            {
                int cstart = template.IndexOf("<![CDATA[");
                // The span runs from the first opener to the last "]]>", so several CDATA sections
                // become one escaped block.
                int cend = template.LastIndexOf("]]>");

                if (cstart >= 0 && cend >= 0)
                {
                    int csl = "<![CDATA[".Length;
                    int fnl = template.IndexOf("<?xml", cstart + csl);
                    // A declaration counts only if "<?xml" starts 0 to 3 characters after the
                    // opener. Everything up to its first ">" is then skipped, leading characters
                    // included.
                    if (fnl >= cstart + csl && fnl <= cstart + csl + 3)
                    {
                        csl += ((template.IndexOf(">", cstart + csl)) - (cstart + csl) + 1);
                    }

                    // Example: "<a><![CDATA[<?xml version="1.0"?><b/>]]></a>" gives cstart 3 and
                    // csl 9 + 21 = 30, so value is "<b/>". The result is "<a>&lt;b/&gt;</a>".
                    string value = template.Substring(cstart + csl, cend - cstart - csl);
                    string result = template.Substring(0, cstart) +
                           SecurityElement.Escape(value) +
                           template.Substring(cend + "]]>".Length);
                    return result;
                }

            }
            return template;
        }
    }
}
