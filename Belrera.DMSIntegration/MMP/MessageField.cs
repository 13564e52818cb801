/*
 * Models one message field as read from its XML definition: the element name is the field name,
 * and its attributes set the type, limits, source, flags and allowed values. Structured and
 * record-collection fields build their child fields recursively through the same constructor.
 * Values are written only through the Value setter, which first runs validatePossibleValue (type,
 * then length or range, then the allowed-code list) and then stores numeric input as double.
 * Implicit conversions let callers read a field directly as a string, bool, double or MessageField
 * array. GetSourceMapValue translates an external source value into one of the allowed codes.
 */
using System.Collections;
using System.Xml;
using Belrera.Common;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.MMP
{
    /// <summary>
    /// Represents an MMP message field.
    /// </summary>
    public class MessageField : System.ICloneable
    {
        #region Lexicon Text Embedded Resources

        /// <summary>
        /// Error texts for the Value checks; each member carries an id and fallback text through
        /// LexiconDescription, and the throw sites resolve them with
        /// LexiconDescriptionAttribute.GetLexiconizedDescription, passing the limits or allowed
        /// codes as extra arguments.
        /// </summary>
        private enum LexiconText
        {
            [LexiconDescription(5000, "Invalid value type set for this message field.")]
            UnableToSetValueToIncorrectType,
            [LexiconDescription(5001, "Invalid message field value. Out of acceptable range of values (between [x] and [y]).")]
            UnableToSetValueToIncorrectRange,
            [LexiconDescription(5002, "Invalid message field value. Value cannot be set to a string greater than [x] characters in length.")]
            UnableToSetValueToIncorrectStringLength,
            [LexiconDescription(5003, "Invalid message field value. Value must be within the acceptable range of values: [x].")]
            UnableToSetValueOutOfPossibleValues
        }

        #endregion Lexicon Text Embedded Resources

        #region Private Data

        private string name;
        private MessageFieldTypes type;
        /// <summary>
        /// Depending on the type, only maximumLength or only the minimum/maximum pair is read from
        /// the definition; the others are set to 0.
        /// </summary>
        private double maximumLength;
        private double minimumValue;
        private double maximumValue;
        private string source;
        private object value;

        /// <summary>
        /// Kept together with the definition so Clone can rebuild an equivalent field.
        /// </summary>
        private IMMPMessage parentMessage;
        private XmlElement fieldDefinition;
        /// <summary>
        /// possibleValues maps each allowed code to its description; possibleValueSourceMap maps
        /// external source values to those codes.
        /// </summary>
        private Hashtable possibleValues;
        private Hashtable possibleValueSourceMap;
        private bool isMessageAttribute;
        private bool isValueRequired;

        #endregion Private Data

        #region Constructor

        public MessageField(IMMPMessage parentMessage, XmlElement fieldDefinition)
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty, parentMessage, fieldDefinition);
            try
            {
                this.parentMessage = parentMessage;
                this.fieldDefinition = fieldDefinition;
                // The element's own tag name becomes the field name, so a definition looks like
                // <errorstatus type="string" .../>.
                this.name = fieldDefinition.Name;
                // Parsed case-insensitively, so type="int" and type="Int" both work; a value that
                // is not a MessageFieldTypes member makes Enum.Parse throw ArgumentException.
                this.type = (MessageFieldTypes)System.Enum.Parse(typeof(MessageFieldTypes), XmlUtils.GetAttribute(fieldDefinition, "type"), true);

                switch (this.type)
                {
                    case MessageFieldTypes.String:
                        // Strings start out empty, and a maximumLength of 0 means
                        // validatePossibleValue applies no length limit.
                        this.maximumLength = GlobalizationHelper.ConvertToDouble(XmlUtils.GetAttribute(fieldDefinition, "maximumlength"), 0);
                        this.minimumValue = 0;
                        this.maximumValue = 0;
                        this.value = string.Empty;
                        break;
                    case MessageFieldTypes.Short:
                    case MessageFieldTypes.Int:
                    case MessageFieldTypes.Decimal:
                    case MessageFieldTypes.Float:
                        // Numeric fields start as NaN until a value is set, and every later value
                        // must lie within minimum and maximum inclusive; for example, minimum 1
                        // and maximum 999 reject both 0 and 1000.
                        this.minimumValue = GlobalizationHelper.ConvertToDouble(XmlUtils.GetAttribute(fieldDefinition, "minimum"), 0);
                        this.maximumValue = GlobalizationHelper.ConvertToDouble(XmlUtils.GetAttribute(fieldDefinition, "maximum"), 0);
                        this.maximumLength = 0;
                        this.value = double.NaN;
                        break;
                    case MessageFieldTypes.Structured:
                        // Each child element becomes a nested MessageField that shares the same
                        // parent message; the value is that array, which the MessageField[]
                        // conversion returns.
                        if (fieldDefinition.HasChildNodes)
                        {
                            ArrayList fields = new ArrayList(fieldDefinition.ChildNodes.Count);
                            foreach (XmlElement childField in fieldDefinition.ChildNodes)
                            {
                                fields.Add(new MessageField(parentMessage, childField));
                            }

                            this.value = (MessageField[])fields.ToArray(typeof(MessageField));
                        }
                        else
                        {
                            this.value = new MessageField[0];
                        }

                        this.maximumLength = 0;
                        this.minimumValue = 0;
                        this.maximumValue = 0;
                        break;
                    case MessageFieldTypes.RecordCollection:
                    case MessageFieldTypes.StaticRecordCollection:
                        // The child fields form the template of the MessageRecordCollection, which
                        // is named by the recordname attribute; with no children, the constructor
                        // without a record name is used.
                        if (fieldDefinition.HasChildNodes)
                        {
                            ArrayList fields = new ArrayList(fieldDefinition.ChildNodes.Count);
                            foreach (XmlElement childField in fieldDefinition.ChildNodes)
                            {
                                fields.Add(new MessageField(parentMessage, childField));
                            }
                            string recordName = XmlUtils.GetAttribute(fieldDefinition, "recordname");
                            this.value = new MessageRecordCollection((MessageField[])fields.ToArray(typeof(MessageField)), recordName);
                        }
                        else
                        {
                            this.value = new MessageRecordCollection(new MessageField[0]);
                        }

                        this.maximumLength = 0;
                        this.minimumValue = 0;
                        this.maximumValue = 0;
                        break;
                }

                // source is read for every type; the owning message resolves it, not this class.
                this.source = XmlUtils.GetAttribute(fieldDefinition, "source");
                string messageAttribute = XmlUtils.GetAttribute(fieldDefinition, "messageattribute");
                // bool.TryParse leaves the flag false when the attribute is missing or is not true
                // or false; true is matched case-insensitively.
                bool.TryParse(messageAttribute, out this.isMessageAttribute);
                string valueRequired = XmlUtils.GetAttribute(fieldDefinition, "valuerequired");
                bool.TryParse(valueRequired, out this.isValueRequired);

                // All message fields have a resource indicating what
                // values they can possibly return/receive in an xml
                // tag of "possiblevalues". Unions must have the
                // resource key value split into a list of resource
                // keys. It is assumed that subfields of a parent field
                // member will return a null value.
                this.possibleValues = new Hashtable();
                this.possibleValueSourceMap = new Hashtable();
                // Only direct value children are read. Hashtable.Add throws ArgumentException on a
                // repeated code or a repeated source value, so each must be unique within the
                // field. For <value code="A"><source value="X"/></value>, possibleValues gets key
                // A and the source map maps X to A.
                XmlNodeList possibleValueList = fieldDefinition.SelectNodes("value");
                if (possibleValueList != null)
                {
                    foreach (XmlNode node in possibleValueList)
                    {
                        if (node is XmlElement)
                        {
                            string code = XmlUtils.GetAttribute((XmlElement)node, "code");
                            string description = XmlUtils.GetAttribute((XmlElement)node, "description");
                            this.possibleValues.Add(code, description);

                            XmlNodeList sourceList = node.SelectNodes("source");
                            if (sourceList != null)
                            {
                                foreach (XmlNode sourceNode in sourceList)
                                {
                                    if (sourceNode is XmlElement)
                                    {
                                        string sourceValue = XmlUtils.GetAttribute((XmlElement)sourceNode, "value");
                                        this.possibleValueSourceMap.Add(sourceValue, code);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty, this.name, this.type, this.maximumLength, this.minimumValue, this.maximumValue, this.source);
            }
        }

        #endregion Constructor

        #region Implicit Casting

        /// <summary>
        /// Returns a string value as it is and any other value through ToString; a null Value
        /// throws NullReferenceException.
        /// </summary>
        public static implicit operator string(MessageField operand)
        {
            if (operand == null)
            {
                throw new System.ArgumentNullException("operand");
            }

            if (operand.Value is System.String)
            {
                return (string)operand.Value;
            }
            else
            {
                return operand.Value.ToString();
            }
        }

        /// <summary>
        /// Unboxes Value, so it succeeds only when Value holds a bool; numeric fields hold a double
        /// and throw InvalidCastException here.
        /// </summary>
        public static implicit operator bool(MessageField operand)
        {
            if (operand == null)
            {
                throw new System.ArgumentNullException("operand");
            }

            return (bool)operand.Value;
        }

        /// <summary>
        /// Works for numeric fields, whose Value is always a boxed double; for other types it
        /// throws InvalidCastException.
        /// </summary>
        public static implicit operator double(MessageField operand)
        {
            if (operand == null)
            {
                throw new System.ArgumentNullException("operand");
            }

            return (double)operand.Value;
        }

        /// <summary>
        /// Unlike the other conversions, this one never throws: a null field, or a value that is
        /// not a MessageField array (such as a record collection), gives null.
        /// </summary>
        public static implicit operator MessageField[](MessageField operand)
        {
            if (operand != null && operand.Value is MessageField[])
            {
                return (MessageField[])operand.Value;
            }

            return null;
        }

        #endregion Implicit Casting

        #region Public Properties

        /// <summary>
        /// Gets the name of the message field.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        /// Gets the source of the message field.
        /// </summary>
        public string Source
        {
            get
            {
                return this.source;
            }
        }

        /// <summary>
        /// Gets the type of the message field.
        /// </summary>
        /// <seealso cref="MessageFieldTypes"/>
        public MessageFieldTypes MessageFieldType
        {
            get
            {
                return this.type;
            }
        }

        /// <summary>
        /// Indicates whether or not the field is part of the standard header message (TransactionNumber, Verb).
        /// </summary>
        public bool IsMessageAttribute
        {
            get
            {
                return this.isMessageAttribute;
            }
        }

        /// <summary>
        /// Gets or sets the value of the message field.
        /// </summary>
        public object Value
        {
            get
            {
                return this.value;
            }

            // Validation runs before anything is stored, so a rejected value throws and the
            // previous value stays in place.
            set
            {
                MMPLog.Log(MMPLogType.EnterMethod, string.Empty, value);
                try
                {
                    this.validatePossibleValue(value);

                    switch (this.type)
                    {
                        case MessageFieldTypes.Short:
                        case MessageFieldTypes.Int:
                        case MessageFieldTypes.Float:
                        case MessageFieldTypes.Decimal:
                            // For an optional numeric field, null or an empty string is ignored
                            // and the old value (NaN at first) remains; anything else is stored as
                            // a double, so setting the int 42 stores 42.0.
                            if (this.isValueRequired || (value != null && value.ToString() != string.Empty))
                            {
                                this.value = GlobalizationHelper.ConvertToDouble(value.ToString(), 0);
                            }
                            break;
                        default:
                            // String, Structured and record-collection values are stored exactly
                            // as given once validation passes.
                            this.value = value;
                            break;
                    }
                }
                finally
                {
                    MMPLog.Log(MMPLogType.ExitMethod, string.Empty, this.value);
                }
            }
        }

        /// <summary>
        /// Gets or sets the possible field values hashtable.  Key=<keycode>,
        /// Value=<description>.
        /// </summary>
        public Hashtable PossibleValues
        {
            get
            {
                return this.possibleValues;
            }
        }

        /// <summary>
        /// Gets the maximum length.
        /// </summary>
        public double MaximumLength
        {
            get
            {
                return this.maximumLength;
            }
        }

        /// <summary>
        /// Gets the minimum value.
        /// </summary>
        public double MinimumValue
        {
            get
            {
                return this.minimumValue;
            }
        }

        /// <summary>
        /// Gets the maximum value.
        /// </summary>
        public double MaximumValue
        {
            get
            {
                return this.maximumValue;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Returns the code mapped from an external source value, or an empty string when that
        /// value is not mapped; with the example above, X gives A.
        /// </summary>
        public string GetSourceMapValue(string sourceValue)
        {
            if (this.possibleValueSourceMap.Contains(sourceValue))
            {
                return (string)this.possibleValueSourceMap[sourceValue];
            }

            return string.Empty;
        }

        #endregion Public Methods

        #region Interface IClonable Members

        /// <summary>
        /// Builds a fresh field from the same definition and parent, so the copy has the initial
        /// value (empty, NaN or newly built children) rather than the current Value.
        /// </summary>
        public object Clone()
        {
            return new MessageField(this.parentMessage, this.fieldDefinition);
        }

        #endregion

        #region ToString Override

        public override string ToString()
        {
            return string.Format("{0}={1}", this.name, this.value);
        }

        #endregion ToString Override

        #region Private method

        /// <summary>
        /// Checks the value by type first and then against the allowed codes, throwing
        /// ArgumentException for a wrong type and ArgumentOutOfRangeException for a bad length,
        /// range or code.
        /// </summary>
        private void validatePossibleValue(object value)
        {
            // Structured fields match no case below, so only the allowed-code test applies to
            // them.
            switch (this.type)
            {
                case MessageFieldTypes.String:
                    // Check for valid type
                    if (!(value is string))
                    {
                        throw new System.ArgumentException(LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.UnableToSetValueToIncorrectType), this.name);
                    }

                    // Check to see if the message buffer allocation(string) is large enough to consume 
                    // the minimum value.
                    if (this.maximumLength > 0)
                    {
                        // With a maximumlength of 5, a six-character string such as ABCDEF is
                        // rejected, and a five-character one passes.
                        if (((string)value).Length > this.maximumLength)
                        {
                            throw new System.ArgumentOutOfRangeException(this.name, value, LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.UnableToSetValueToIncorrectStringLength, this.maximumLength));
                        }
                    }
                    break;
                case MessageFieldTypes.Short:
                case MessageFieldTypes.Int:
                case MessageFieldTypes.Decimal:
                case MessageFieldTypes.Float:
                    // An optional field skips these checks for null or an empty string; a required
                    // field enters the type check below with such a value and is rejected there.
                    if (this.isValueRequired || (value != null && value.ToString() != string.Empty))
                    {
                        // Check for valid type
                        if (!(value is int) &&
                            !(value is uint) &&
                            !(value is float) &&
                            !(value is double) &&
                            !(value is short) &&
                            (!(value is string) || value == null || (string)value == string.Empty))
                        {
                            // The accepted types are int, uint, float, double, short and non-empty
                            // strings; a long or decimal throws here even when its value is in
                            // range.
                            throw new System.ArgumentException(LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.UnableToSetValueToIncorrectType), this.name);
                        }

                        // Check for message buffer allocation (the OCX has a fixed input field length)
                        double iValue = GlobalizationHelper.ConvertToDouble(value.ToString(), 0);
                        // The value, including a string one, is converted with
                        // GlobalizationHelper.ConvertToDouble before this inclusive range test.
                        if (iValue < this.minimumValue || iValue > this.maximumValue)
                        {
                            throw new System.ArgumentOutOfRangeException(this.name, value, LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.UnableToSetValueToIncorrectRange, this.minimumValue, this.maximumValue));
                        }
                    }
                    break;
                case MessageFieldTypes.RecordCollection:
                case MessageFieldTypes.StaticRecordCollection:
                    // Check for valid type
                    if (!(value is MessageRecordCollection))
                    {
                        throw new System.ArgumentException(LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.UnableToSetValueToIncorrectType), this.name);
                    }

                    break;
            }

            // Check for a value in a range of acceptable values. Not all fields are required
            // to have valid values set. There are instances where the field can be set to
            // anything the developer wants.
            if (this.possibleValues != null &&
                this.possibleValues.Count > 0 &&
                !this.possibleValues.Contains(value.ToString()))
            {
                // Builds the list of allowed codes for the message; for codes Y and N, setting X
                // throws with Y and N joined by "; " in no fixed order, because Hashtable key
                // order is not defined. The lookup above compares value.ToString(), so a numeric 1
                // matches a code of 1.
                string[] keys = new string[this.possibleValues.Count];
                this.possibleValues.Keys.CopyTo(keys, 0);
                string possibleValues = string.Join("; ", keys);
                throw new System.ArgumentOutOfRangeException(this.name, value, LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.UnableToSetValueOutOfPossibleValues, possibleValues));
            }
        }

        #endregion Private method
    }
}
