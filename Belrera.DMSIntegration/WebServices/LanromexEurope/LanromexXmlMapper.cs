/*
 * Keeps an ordered list of field mappings. Each pairs a getter that reads a string from an XML
 * element with a DataRow column named by the ToString of T, plus an optional converter. The
 * RegisterField overloads build getters from a function, an XPath 2.0 expression, an indexed node
 * of an XPath result, or just the field name, and they return the mapper for chaining.
 * FromLanromexToDMSi then applies every mapping to one row in registration order, adapting the
 * text to the column's type.
 */
using Belrera.DMSIntegration.BOM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Xml;
using Wmhelp.XPath2;

namespace Belrera.DMSIntegration.WebServices.LanromexEurope
{
    /// <summary>
    /// to define value or value path relationship between XML-MDF and DMSi entity.
    /// </summary>
    public class LanromexXmlMapper<T> : ILanromexXmlMapper
    {
        public LanromexXmlMapper<T> RegisterField(Func<XmlElement, string> lanromexValueGetter, T dmsiColumnName, Func<string, object> typeConverter = null)
        {
            // Null column names are rejected at registration, before any row is mapped.
            if (dmsiColumnName == null)
                throw new ArgumentNullException(nameof(dmsiColumnName));

            _fieldMapper.Add(new FieldMapper(lanromexValueGetter, dmsiColumnName, typeConverter));
            return this;
        }

        public LanromexXmlMapper<T> RegisterField(string lanromexXPath, T dmsiColumnName, Func<string, object> typeConverter = null)
        {
            // A null element or no matching node yields null, which leaves the column unchanged.
            return RegisterField(x => x?.XPath2SelectSingleNode(lanromexXPath)?.InnerText, dmsiColumnName, typeConverter);
        }

        public LanromexXmlMapper<T> RegisterField(string lanromexXPath, int childNumber, T dmsiColumnName, Func<string, object> typeConverter = null)
        {
            return RegisterField(x =>
            {
                var childNodes = x?.XPath2SelectNodes(lanromexXPath);
                if (childNodes == null || childNodes.Count == 0)
                    return null;

                // childNumber is a zero-based index into the selected nodes. An element gives its
                // inner text, an attribute its value, and any other node kind null.
                var node = childNodes[childNumber];

                switch (node)
                {
                    case XmlElement element:
                        return element.InnerText;
                    case XmlAttribute attr:
                        return attr.Value;
                    default:
                        return null;
                }
            }, dmsiColumnName, typeConverter);
        }

        public LanromexXmlMapper<T> RegisterField(T fieldName, Func<string, object> typeConverter = null)
        {
            // The *: prefix matches a child element with this local name in any namespace, e.g. a
            // field Price reads *:Price.
            return RegisterField($"*:{fieldName}", fieldName, typeConverter);
        }

        public void FromLanromexToDMSi(XmlElement lanromexXml, DataRow dmsiRow)
        {
            foreach (var mapper in _fieldMapper)
            {
                var valueString = mapper.LanromexValueGetter(lanromexXml);
                // A null from the getter means the value was not found, so the column keeps its
                // current value. A converter that returns null instead writes DBNull.
                if (valueString == null)
                    continue;

                var columnName = mapper.DmsiColumnName.ToString();
                var dataType = dmsiRow.Table.Columns[columnName].DataType;

                // type conversion
                object valueObject = mapper.TypeConverter == null ? (valueString as object) : mapper.TypeConverter.Invoke(valueString);

                switch (valueObject)
                {
                    case null:
                        valueObject = DBNull.Value;
                        break;
                    case string stringValue:
                        // Text for a double or float column is parsed with the invariant culture
                        // and thousands separators allowed, e.g. "1,234.5" becomes 1234.5. Text
                        // that cannot be parsed, including empty text, becomes 0 rather than
                        // DBNull.
                        if (dataType == typeof(double) || dataType == typeof(float))
                            valueObject = double.TryParse(stringValue.ToString(), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var value) ? value : 0;
                        // empty string may convert double,float
                        else if (EmptyStringShouldBeNull(dmsiRow.Table.Columns[columnName]) && string.IsNullOrWhiteSpace(stringValue))
                            valueObject = DBNull.Value;
                        break;
                }

                // Converter results that are not strings are assigned unchanged.
                dmsiRow[columnName] = valueObject;
            }
        }

        /// <summary>
        /// True for nullable columns that are not strings; string columns keep empty text as it is.
        /// </summary>
        private bool EmptyStringShouldBeNull(DataColumn column)
        {
            return column.DataType != typeof(string) && column.AllowDBNull;
        }

        class FieldMapper
        {
            public FieldMapper(Func<XmlElement, string> lanromexValueGetter, T dmsiColumnName, Func<string, object> typeConverter)
            {
                LanromexValueGetter = lanromexValueGetter;
                DmsiColumnName = dmsiColumnName;
                TypeConverter = typeConverter;
            }

            public Func<XmlElement, string> LanromexValueGetter { get; }
            public T DmsiColumnName { get; }
            public Func<string, object> TypeConverter { get; }
        }


        /// <summary>
        /// Mappings run in list order, so a later mapping for the same column overwrites an earlier
        /// one.
        /// </summary>
        List<FieldMapper> _fieldMapper = new List<FieldMapper>();
    }
}
