/*
 * Builds a message from an XML definition: each child of its fields element becomes a
 * MessageField. A field's value comes first from its source, resolved through
 * MessageUtils.ResolveFieldSource, and otherwise from the caller's parameter table under the
 * field's name. Fields keep document order, which matters because TransactionNumber and ToString
 * read the second field by position. Lookups by name, through the indexer and ErrorStatus, scan
 * the array and take the first match. Every assignment goes through MessageField.Value, so the
 * field's type, range and possible-value checks also apply during construction.
 */
using System.Collections;
using System.Xml;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.MMP
{
    /// <summary>
    /// Represents an MMP message.
    /// </summary>
    public class Message : IMMPMessage
    {
        #region Private Data
        /// <summary>
        /// Filled once by the constructor in definition order and never null afterwards; a
        /// definition with no fields gives a zero-length array.
        /// </summary>
        private MessageField[] fields;
        private string verb;
        private Hashtable parameters;
        private System.DateTime creationDate;
        private bool systemInquiryRequired;
        private string name;
        #endregion Private Data

        #region Constructor

        /// <summary>
        /// parameters must be non-null whenever a field gets no value from its source, because
        /// Contains is called on it; a value rejected by a field's validation throws out of the
        /// constructor.
        /// </summary>
        public Message(XmlElement messageDefinition, string name, string verb, bool systemInquiryRequired, Hashtable parameters)
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty, messageDefinition, verb, parameters);
            try
            {
                this.verb = verb;
                this.parameters = parameters;
                // Local time at construction, returned by CreationDate.
                this.creationDate = System.DateTime.Now;
                this.systemInquiryRequired = systemInquiryRequired;
                this.name = name;

                // Looks for a direct child element named fields; if it is missing or has no
                // children, the message gets no fields.
                XmlElement fields = (XmlElement)messageDefinition.SelectSingleNode("fields");
                if (fields != null && fields.HasChildNodes)
                {
                    ArrayList fieldList = new ArrayList(fields.ChildNodes.Count);

                    // The loop variable is typed XmlElement, so every child node must be an
                    // element; a comment or text node would throw InvalidCastException.
                    foreach (XmlElement fieldDefinition in fields.ChildNodes)
                    {
                        MessageField field = new MessageField(this, fieldDefinition);
                        object value = null;
                        if (field.Source != null && field.Source != string.Empty)
                        {
                            // A source that resolves to null falls through to the parameter lookup
                            // below.
                            value = MessageUtils.ResolveFieldSource(field.Source, field.MessageFieldType, this);
                            if (value != null)
                            {
                                field.Value = value;
                            }
                        }
                        // Source is always the 'default'. If value has not been
                        // set by the source, set the parameter passed in as value
                        if (value == null && parameters.Contains(field.Name) && parameters[field.Name] != null)
                        {
                            field.Value = parameters[field.Name];
                        }

                        fieldList.Add(field);
                    }

                    this.fields = (MessageField[])fieldList.ToArray(typeof(MessageField));
                }
                else
                {
                    this.fields = new MessageField[0];
                }
                
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty, this.fields);
            }
        }

        #endregion Constructor

        #region Public Properties

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        /// Gets the MMP verb.
        /// </summary>
        public string Verb
        {
            get
            {
                return this.verb;
            }
        }

        /// <summary>
        /// Gets the date the message was created on.
        /// </summary>
        public System.DateTime CreationDate
        {
            get
            {
                return this.creationDate;
            }
        }

        /// <summary>
        /// Indicates whether or not the message requires a system inquiry (verb = '40')
        /// </summary>
        public bool SystemInquiryRequired
        {
            get
            {
                return this.systemInquiryRequired;
            }
        }

        /// <summary>
        /// Gets or sets the transaction number [FieldNumber=2].
        /// </summary>
        public double TransactionNumber
        {
            // Reads the second field by position and unboxes it as double, so that field must be
            // numeric. An unset numeric field yields NaN, its initial value, and with fewer than
            // two fields the result is 0.
            get
            {
                if (this.fields != null &&
                    this.fields.Length > 1)
                {
                    return (double)this.fields[1].Value;
                }

                return 0;
            }

            // Does nothing when there are fewer than two fields; otherwise the field's setter
            // checks the value against that field's range.
            set
            {
                if (this.fields != null &&
                    this.fields.Length > 1)
                {
                    this.fields[1].Value = value;
                }
            }
        }

        /// <summary>
        /// Sets/gets the error status field (assumes the field name equals errorstatus).
        /// </summary>
        public string ErrorStatus
        {
            // Returns the value text of the first field named exactly errorstatus (the match is
            // case-sensitive), or an empty string when there is none.
            get
            {
                string errorStatus = string.Empty;
                if (this.fields != null)
                {
                    for (int i = 0; i < this.fields.Length; i++)
                    {
                        if (this.fields[i].Name == "errorstatus")
                        {
                            errorStatus = this.fields[i].Value.ToString();
                            break;
                        }
                    }
                }

                return errorStatus;
            }

            // With no errorstatus field, the assignment is dropped without an error.
            set
            {
                if (this.fields != null)
                {
                    for (int i = 0; i < this.fields.Length; i++)
                    {
                        if (this.fields[i].Name == "errorstatus")
                        {
                            this.fields[i].Value = value;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the parameter collection.
        /// </summary>
        public Hashtable Parameters
        {
            get
            {
                return this.parameters;
            }
        }

        /// <summary>
        /// Gets the field with the corresponding fieldName.
        /// </summary>
        public MessageField this[string fieldName]
        {
            // Linear scan that returns the first field whose name matches exactly, or null when
            // none does.
            get
            {
                for (int i = 0; i < this.fields.Length; i++)
                {
                    if (this.fields[i].Name == fieldName)
                    {
                        return this.fields[i];
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Gets all fields in this message.
        /// </summary>
        public MessageField[] Fields
        {
            get
            {
                return this.fields;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Formats the verb together with the second field, whose own ToString gives name=value.
        /// </summary>
        public override string ToString()
        {
            if (this.fields != null &&
                this.fields.Length > 1)
            {
                return string.Format("MMP Message: {0} ({1})", this.verb, this.fields[1]);
            }
            else
            {
                return string.Format("MMP Message: {0} (empty)", this.verb);
            }
        }

        #endregion Public Methods
    }
}
