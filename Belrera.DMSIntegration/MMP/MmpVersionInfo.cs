using Belrera.Common;
using Belrera.Common.Languages;
using Belrera.DMSIntegration.Data;
using System;
using System.Xml;

namespace Belrera.DMSIntegration.MMP
{
    /// <summary>
    /// Contains information on a version of the MMP specification.
    /// </summary>
    public class MmpVersionInfo
    {
        /// <summary>
        /// In this text [x] is filled with the version and [y] with the name, matching the argument
        /// order in ToString.
        /// </summary>
        private enum LexiconText
        {
            [LexiconDescription(6348
            , "MMP Specification [x] ([y])"
            , Context = "Item in a list of specifications where [x] is the version number and [y] the name of the specification.")]
            MmpSpecification = 0,
        }

        /// <summary>
        /// Path and name of the xml file containing the specification.
        /// </summary>
        private string fileName;
        /// <summary>
        /// Name of the specification.
        /// </summary>
        private string name;
        /// <summary>
        /// Version of the specification.
        /// </summary>
        private string version;
        /// <summary>
        /// Default start sequence (if set up in the xml) for this spec.
        /// </summary>
        private string defaultStartSequence;
        /// <summary>
        /// Default end sequence (if set up in the xml) for this spec.
        /// </summary>
        private string defaultEndSequence;
        /// <summary>
        /// Default field separator sequence (if set up in the xml) for this spec.
        /// </summary>
        private string defaultFieldSequence;
        /// <summary>
        /// Default repeat field separator sequence (if set up in the xml) for this spec.
        /// </summary>
        private string defaultRepeatFieldSequence;
        /// <summary>
        /// Default record separator sequence (if set up in the xml) for this spec.
        /// </summary>
        private string defaultRecordSequence;
        /// <summary>
        /// Default repeat record separator sequence (if set up in the xml) for this spec.
        /// </summary>
        private string defaultRepeatRecordSequence;
        /// <summary>
        /// Salesman ID is part of logon?
        /// </summary>
        private bool hasSalesmanIdOnLogon;
        /// <summary>
        /// Host name is part of the logon?
        /// </summary>
        private bool hasHostNameOnLogon;
        /// <summary>
        /// Salesman ID is part of the order?
        /// </summary>
        private bool hasSalesmanIdOnOrder;
        /// <summary>
        /// Is the default version to use?
        /// </summary>
        private bool isDefault;
        /// <summary>
        /// MMP format.
        /// </summary>
        private MmpFormat mmpFormat;

        /// <summary>
        /// The Path and Filename of the xml specification file.
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName;
            }
        }

        /// <summary>
        /// Name of the version of the specification.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// Version of the specification.
        /// </summary>
        public string Version
        {
            get
            {
                return version;
            }
        }

        /// <summary>
        /// Default start sequence (if set up in the xml) for this spec.
        /// </summary>
        public string DefaultStartSequence
        {
            get
            {
                return defaultStartSequence;
            }
        }

        /// <summary>
        /// Default end sequence (if set up in the xml) for this spec.
        /// </summary>
        public string DefaultEndSequence
        {
            get
            {
                return defaultEndSequence;
            }
        }

        /// <summary>
        /// Default field sequence (if set up in the xml) for this spec.
        /// </summary>
        public string DefaultFieldSequence
        {
            get
            {
                return defaultFieldSequence;
            }
        }

        /// <summary>
        /// Default repeat field sequence (if set up in the xml) for this spec.
        /// </summary>
        public string DefaultRepeatFieldSequence
        {
            get
            {
                return defaultRepeatFieldSequence;
            }
        }

        /// <summary>
        /// Default record sequence (if set up in the xml) for this spec.
        /// </summary>
        public string DefaultRecordSequence
        {
            get
            {
                return defaultRecordSequence;
            }
        }

        /// <summary>
        /// Default repeat record sequence (if set up in the xml) for this spec.
        /// </summary>
        public string DefaultRepeatRecordSequence
        {
            get
            {
                return defaultRepeatRecordSequence;
            }
        }

        /// <summary>
        /// Salesman ID is part of logon?
        /// </summary>
        public bool HasSalesmanIdOnLogon
        {
            get
            {
                return hasSalesmanIdOnLogon;
            }
        }

        /// <summary>
        /// Host name is part of logon?
        /// </summary>
        public bool HasHostNameOnLogon
        {
            get
            {
                return hasHostNameOnLogon;
            }
        }

        /// <summary>
        /// Salesman ID is part of the order?
        /// </summary>
        public bool HasSalesmanIdOnOrderTransfer
        {
            get
            {
                return hasSalesmanIdOnOrder;
            }
        }

        /// <summary>
        /// Is the default version to use?
        /// </summary>
        public bool IsDefault
        {
            get
            {
                return isDefault;
            }
        }

        /// <summary>
        /// MMP format.
        /// </summary>
        public MmpFormat MmpFormat
        {
            get
            {
                return mmpFormat;
            }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="fileName">Filename.</param>
        /// <param name="name">Name.</param>
        /// <param name="version">Version number.</param>
        /// <param name="defaultStartSequence">Default start sequence.</param>
        /// <param name="defaultEndSequence">Default end sequence.</param>
        /// <param name="defaultFieldSequence">Default field sequence.</param>
        /// <param name="defaultRepeatFieldSequence">Default repeat field sequence.</param>
        /// <param name="defaultRecordSequence">Default record sequence.</param>
        /// <param name="defaultRepeatRecordSequence">Default repeat record sequence.</param>
        /// <param name="hasSalesmanIdOnLogon">Salesman id is part of logon.</param>
        /// <param name="hasHostNameOnLogon">Host name is part of logon.</param>
        /// <param name="hasSalesmanIdOnOrderTransfer">Salesman id is part of the order.</param>
        /// <param name="isDefault">If the default version to be used.</param>
        /// <param name="mmpFormat">MMP format.</param>
        public MmpVersionInfo(string fileName
            , string name
            , string version
            , string defaultStartSequence
            , string defaultEndSequence
            , string defaultFieldSequence
            , string defaultRepeatFieldSequence
            , string defaultRecordSequence
            , string defaultRepeatRecordSequence
            , bool hasSalesmanIdOnLogon
            , bool hasHostNameOnLogon
            , bool hasSalesmanIdOnOrderTransfer
            , bool isDefault
            , MmpFormat mmpFormat)
        {
            // All string arguments must be non-null. If a delimiter lookup in FromXml yields null,
            // the throw here is caught there and turned into a null result.
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (version == null)
            {
                throw new ArgumentNullException("version");
            }
            if (defaultStartSequence == null)
            {
                throw new ArgumentNullException("defaultStartSequence");
            }
            if (defaultEndSequence == null)
            {
                throw new ArgumentNullException("defaultEndSequence");
            }
            if (defaultFieldSequence == null)
            {
                throw new ArgumentNullException("defaultFieldSequence");
            }
            if (defaultRepeatFieldSequence == null)
            {
                throw new ArgumentNullException("defaultRepeatFieldSequence");
            }
            if (defaultRecordSequence == null)
            {
                throw new ArgumentNullException("defaultRecordSequence");
            }
            if (defaultRepeatRecordSequence == null)
            {
                throw new ArgumentNullException("defaultRepeatRecordSequence");
            }

            this.fileName = fileName;
            this.name = name;
            this.version = version;
            this.defaultStartSequence = defaultStartSequence;
            this.defaultEndSequence = defaultEndSequence;
            this.defaultFieldSequence = defaultFieldSequence;
            this.defaultRepeatFieldSequence = defaultRepeatFieldSequence;
            this.defaultRecordSequence = defaultRecordSequence;
            this.defaultRepeatRecordSequence = defaultRepeatRecordSequence;
            this.hasSalesmanIdOnLogon = hasSalesmanIdOnLogon;
            this.hasHostNameOnLogon = hasHostNameOnLogon;
            this.hasSalesmanIdOnOrder = hasSalesmanIdOnOrderTransfer;
            this.isDefault = isDefault;
            this.mmpFormat = mmpFormat;
        }

        /// <summary>
        /// Returns the name of the mmp version.
        /// </summary>
        /// <returns>Name with version.</returns>
        public override string ToString()
        {
            // The version is passed before the name to fill [x] and [y] in that order.
            return LexiconDescriptionAttribute.GetLexiconizedDescription(LexiconText.MmpSpecification, version, name);
        }

        /// <summary>
        /// Returns a MmpVersionInfo instance based on the contents of the given xml file.
        /// </summary>
        /// <param name="filename">The path and name of the xml file containing the specifications for a particular version of the mmp.</param>
        /// <returns>Returns a MmpVersionInfo instance.</returns>
        public static MmpVersionInfo FromXml(string filename)
        {
            // Any failure, including a missing file, bad XML or a null name or version, is logged
            // and returns null, so callers must check the result.
            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, the parser does not fetch external DTDs or entities referenced
                // by the file.
                doc.XmlResolver = null;
                doc.Load(filename);
                string name = XmlUtils.GetAttribute(doc.DocumentElement, "name");
                string version = XmlUtils.GetAttribute(doc.DocumentElement, "version");
                string def = XmlUtils.GetAttribute(doc.DocumentElement, "default");
                // The default flag is true only when the attribute equals "True", ignoring case. A
                // missing attribute or any other text gives false.
                bool isDefault = def != null && String.Compare(def, bool.TrueString, true) == 0;
                // MmpFormat.Delimited is passed as the fallback value for the format attribute.
                MmpFormat fmt = EnumHelper.StringToEnum<MmpFormat>(XmlUtils.GetAttribute(doc.DocumentElement, "format"), MmpFormat.Delimited);

                string defaultStartSequence = string.Empty;
                string defaultFieldSequence = string.Empty;
                string defaultRecordSequence = string.Empty;
                string defaultRepeatFieldSequence = string.Empty;
                string defaultRepeatRecordSequence = string.Empty;
                string defaultEndSequence = string.Empty;

                // Only delimited specifications read delimiters. Other formats keep empty strings,
                // which pass the constructor's null checks.
                if (fmt == MmpFormat.Delimited)
                {
                    // Get the start, end and other delimiters.
                    XmlElement delimitersNode = XmlUtils.GetChildElement(doc.DocumentElement, "delimiters");
                    // A delimited specification without a delimiters element throws here, and the
                    // catch below turns this into a null result.
                    if (delimitersNode == null)
                    {
                        throw new XmlException("Failed to locate the delimiters element of the MMP specification");
                    }
                    defaultStartSequence = XmlUtils.GetChildElementAttribute(delimitersNode, @"delimiter[@name='messagestart']", "defaultvalue");
                    defaultFieldSequence = XmlUtils.GetChildElementAttribute(delimitersNode, @"delimiter[@name='fielddelimiter']", "defaultvalue");
                    defaultRecordSequence = XmlUtils.GetChildElementAttribute(delimitersNode, @"delimiter[@name='recorddelimiter']", "defaultvalue");
                    defaultRepeatFieldSequence = XmlUtils.GetChildElementAttribute(delimitersNode, @"delimiter[@name='repeatingfielddelimiter']", "defaultvalue");
                    defaultRepeatRecordSequence = XmlUtils.GetChildElementAttribute(delimitersNode, @"delimiter[@name='repeatingrecorddelimiter']", "defaultvalue");
                    defaultEndSequence = XmlUtils.GetChildElementAttribute(delimitersNode, @"delimiter[@name='messageend']", "defaultvalue");
                }

                // Which versions of the specs have the salesman ID as part of the logon?
                bool hasSalesmanIdOnLogon = false;
                // The path is built from lower-cased enum names, e.g.
                // //messages//messagegroup[@name='dms2microcat']//message[@verb='USR_LOGON']//request//fields//salesid.
                // Renaming these enum members changes what is matched.
                string xpath = @"//messages//messagegroup[@name='" + MMPDirections.DMS2MicroCAT.ToString().ToLower() + @"']//message[@verb='USR_LOGON']//" + MessageType.Request.ToString().ToLower() + @"//fields//salesid";
                // Only the presence of the element matters; its content is not read.
                if (XmlUtils.GetChildElement(doc.DocumentElement, xpath) != null)
                {
                    hasSalesmanIdOnLogon = true;
                }

                bool hasHostNameOnLogon = false;
                xpath = @"//messages//messagegroup[@name='" + MMPDirections.DMS2MicroCAT.ToString().ToLower() + @"']//message[@verb='USR_LOGON']//" + MessageType.Request.ToString().ToLower() + @"//fields//hostname";
                if (XmlUtils.GetChildElement(doc.DocumentElement, xpath) != null)
                {
                    hasHostNameOnLogon = true;
                }

                // Which versions of the specs have the salesman ID as part of the order?
                bool hasSalesmanIdOnOrderTransfer = false;
                // The order message is checked for salesmanidnumber, while the logon check above
                // looks for salesid.
                xpath = @"//messages//messagegroup[@name='" + MMPDirections.DMS2MicroCAT.ToString().ToLower() + @"']//message[@verb='ORDER_TRA']//" + MessageType.Request.ToString().ToLower() + @"//fields//salesmanidnumber";
                if (XmlUtils.GetChildElement(doc.DocumentElement, xpath) != null)
                {
                    hasSalesmanIdOnOrderTransfer = true;
                }

                // The file name is stored exactly as passed in.
                return new MmpVersionInfo(filename, name, version, defaultStartSequence, defaultEndSequence, defaultFieldSequence, defaultRepeatFieldSequence, defaultRecordSequence, defaultRepeatRecordSequence, hasSalesmanIdOnLogon, hasHostNameOnLogon, hasSalesmanIdOnOrderTransfer, isDefault, fmt);
            }
            catch (Exception exc)
            {
                Log.Error.Exception(string.Format(@"Unable to load MMP specification '{0}'.", filename), exc);
                return null;
            }
        }
    }
}
