/*
 * Loads an MMP specification XML file named by MmpVersionInfo, reads its name and version, builds
 * delimiters from the connection's first MMP settings entry and parses the optional rules block.
 * CreateMessage finds the message template for a verb, resolves its name and systeminquiryrequired
 * attributes against the caller's parameters (either attribute may be a "@@rule#id" reference) and
 * wraps the template's request or response child in a Message. The Has methods use the same
 * template lookup to report which verbs the specification defines. A template matches a verb
 * literally, or when its verb attribute names a rule that has that verb among its results.
 */
using System;
using System.Collections;
using System.Xml;
using System.Data;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.MMP
{

	public class Specification
	{
		#region Constructors

		public Specification(DmsConnection settings, MmpVersionInfo mmpVersionInfo, MMPDirections direction)
		{
			MMPLog.Log(MMPLogType.EnterMethod, string.Empty, new object[] { mmpSpecification, direction });

			try
			{
				this.settings = settings;
				this.mmpVersionInfo = mmpVersionInfo;

				// Load MMP specification
				mmpSpecification = new XmlDocument();
				// XmlDocument.Load throws if the file is missing or malformed; the exception
				// leaves the constructor after the exit log.
				mmpSpecification.Load(mmpVersionInfo.FileName);
				specificationDocument = mmpSpecification.DocumentElement;
				this.direction = direction;
				rules = null;

				name = XmlUtils.GetAttribute(specificationDocument, "name");
				version = XmlUtils.GetAttribute(specificationDocument, "version");
				// Both setup steps need the fields assigned above. Rules must be parsed before any
				// template lookup, because matchesPossibileVerbs reads the rules field.
				this.setupDelimiters();
				this.setupRules();
			}
			finally
			{
				MMPLog.Log(MMPLogType.ExitMethod);
			}
		}

		#endregion

		#region Public Methods
        public IMMPMessage CreateMessage(MessageType messageType, string verb, Hashtable parameters)
        {
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty, new object[] { messageType, verb, parameters });

            IMMPMessage message = null;
            try
            {
                XmlElement messageElement = this.getMessage(verb);
                // An unknown verb gives a null message rather than an exception.
                if (messageElement == null)
                {
                    return null;
                }

                // This writes into the caller's own Hashtable, so the caller's table is changed.
                // Rules can then read the verb under the key "messageverb".
                if (!parameters.Contains("messageverb"))
                    parameters.Add("messageverb", verb);

                string name = XmlUtils.ResolveAttribute(this, parameters, messageElement, "name");
                string systemInquiryRequired = XmlUtils.ResolveAttribute(this, parameters, messageElement, "systeminquiryrequired");
                // An empty attribute, including a rule that resolved to empty, means false. Any
                // other value must parse as "true" or "false" (case-insensitive), or bool.Parse
                // throws.
                bool requiresSystemInquiry = (systemInquiryRequired == string.Empty) ? false : bool.Parse(systemInquiryRequired);
                // A messageType other than Request or Response leaves message null.
                switch (messageType)
                {
                    case MessageType.Request:
                        // Retrieve the <request> element from the template
                        message = new Message((XmlElement)messageElement.SelectSingleNode("request"),
                            name, verb, requiresSystemInquiry, parameters);
                        break;
                    case MessageType.Response:
                        // Retrieve the <response> element from the template
                        message = new Message((XmlElement)messageElement.SelectSingleNode("response"),
                            name, verb, requiresSystemInquiry, parameters);
                        break;
                    default:
                        break;
                }

                return message;
            }
            finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty, new object[] { message });
            }
        }

        public bool HasVehicleInquiry()
        {
            return messageExists("VEHICLE_ENQ");
        }

        public bool HasPartInquiry()
        {
            return messageExists("PARTENQ_GEN");
        }

        public bool HasOrderTransfer()
        {
            return messageExists("ORDER_TRA");
        }

        public bool HasCustomerInquiry()
        {
            // True if either customer enquiry verb is defined; HasCUSTOMER_ENQMessageVerb checks
            // only CUSTOMER_ENQ.
            return messageExists("CUSTOMER_ENQ") || messageExists("CUSTENQ_PAR");
        }

        public bool HasCUSTOMER_ENQMessageVerb()
        {
            return messageExists("CUSTOMER_ENQ");
        }

        public bool HasHeaderReceive()
        {
            return messageExists("HEADER_REC");
        }

        public bool HasLogon()
        {
            return messageExists("USR_LOGON");
        }

        public bool HasLogoff()
        {
            return messageExists("USR_LOGOFF");
        }

        public bool HasFinaliseOrder()
        {
            return messageExists("ORDER_FIN");
        }
		#endregion

		#region Properties

		public DmsConnection Settings
		{
			get { return settings; }
		}

		public string Name
		{
			get { return name; }
		}

		public string Version
		{
			get { return version; }
		}

		public MMPDirections Direction
		{
			get { return direction; }
		}

		public IMMPRules Rules
		{
			get
			{
				// Null when the specification has no rules block.
				MMPLog.Log(MMPLogType.EnterMethod, string.Empty, new object[] { rules });

				try
				{
					return rules;
				}
				finally
                {
					MMPLog.Log(MMPLogType.ExitMethod, string.Empty, new object[] { rules });
                }
			}
		}

		/// <summary>
		/// The setter replaces the delimiters built from settings at construction.
		/// </summary>
		public Delimiters Delimiters
		{
			get { return delimiters; }
			set { delimiters = value; }
		}

		public XmlElement SpecificationDocument
		{
			get { return specificationDocument; }
		}

		public MmpVersionInfo MmpVersionInfo
		{
			get { return mmpVersionInfo; }
		}
		#endregion

		#region Overrides

		public override string ToString()
		{
            return string.Format("MMP Specification ({0} - {1})", this.name, this.version);
		}

		#endregion

		#region Private Methods
		private bool messageExists(string messageVerb)
		{
			return this.getMessage(messageVerb) != null ? true : false;
		}

		private XmlElement getMessage(string messageVerb)
		{
			MMPLog.Log(MMPLogType.EnterMethod, string.Empty, new object[] { messageVerb } );

			XmlElement result = null;
			try
			{
				// The XPath searches the whole document, and the first match in document order
				// wins. A literal template and a rule-based template that both yield the same verb
				// resolve to whichever comes first.
				XmlNodeList messages = specificationDocument.SelectNodes("//message");

				if (messages != null)
				{
					foreach (XmlNode messageNode in messages)
					{
						if (messageNode is XmlElement
							&& matchesPossibileVerbs((XmlElement)messageNode, messageVerb))
						{
							// found it !
							result = (XmlElement)messageNode;
							break;
						}
					}
				}

				return result;
			}
			finally
			{
				MMPLog.Log(MMPLogType.ExitMethod, string.Empty, new object[] { result } );
			}

		}

		private bool matchesPossibileVerbs(XmlElement message, string verb)
		{
            MMPLog.Log(MMPLogType.EnterMethod, string.Empty, new object[] { message, verb } );

			bool result = false;

			try
			{
				string msgVerb = XmlUtils.GetAttribute(message, "verb");

				// The comparison is exact and case-sensitive.
				if (msgVerb == verb)
				{
					result = true;
				}
				else if (msgVerb.StartsWith("@@rule#"))
				{
					Rule r = rules.FindRule(msgVerb.Substring("@@rule#".Length));
					foreach (DictionaryEntry resultOption in r.Results)
					{
						if ((string)resultOption.Value == verb)
						{
							result = true;
							break;
						}
					}
				}

				return result;
			}
			finally
            {
                MMPLog.Log(MMPLogType.ExitMethod, string.Empty, new object[] { result });
            }
		}

		private void setupDelimiters()
		{
			// The special field sequence value is fixed as a comma. The other sequences come only
			// from MmpSettings[0], which must exist.
			string fieldSeqSpecVal = ",";

            string startSequence = settings.MmpSettings[0].StartSequence;
            string fieldSequence = settings.MmpSettings[0].FieldSequence;
            string recordSequence = settings.MmpSettings[0].RecordSequence;
            string repeatingFieldSequence= settings.MmpSettings[0].RepeatingFieldSequence;
            string repeatingRecordSequence = settings.MmpSettings[0].RepeatingRecordSequence;
            string endSequence = settings.MmpSettings[0].EndSequence;

            this.delimiters = new Delimiters(startSequence, fieldSequence, 
                fieldSeqSpecVal, recordSequence, repeatingFieldSequence,
                repeatingRecordSequence, endSequence);
		}

        private void setupRules()
        {
            // Setup any rules
            XmlNode rulesNode = specificationDocument.SelectSingleNode("//rules");
            // Only the first rules element in the document is used; without one, Rules stays null.
            if (rulesNode != null && rulesNode is XmlElement)
            {
                XmlElement rulesElement = (XmlElement)rulesNode;
                this.rules = new Rules(rulesElement as XmlElement);
            }
            else
            {
                this.rules = null;
            }
        }
        #endregion

        #region Private Members, Events & Properties

        private XmlDocument mmpSpecification;
        /// <summary>
        /// Root element of the loaded document; every XPath lookup in this class starts from it.
        /// </summary>
        private XmlElement specificationDocument;
        private IMMPRules rules;

        private Data.MMPDirections direction;
        private MmpVersionInfo mmpVersionInfo;
        private Delimiters delimiters;
        private string name;
        private string version;
        private DmsConnection settings;
        public const string XmlSpecificationDirectory = "MMP Specifications";

        #endregion
    }
}
