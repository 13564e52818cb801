/*
 * Handles version 1.4 DMSi messages by overriding three handlers of the 1.3 processor: activation,
 * capability exchange and DMS capability retrieval. Activation and capability exchange hand their
 * decisions to an injected callback object. The capability replies are built the same way: write a
 * root element with an XmlTextWriter, fill it, close it, then turn the text back into an
 * XPathNavigator. Capability exchange first deserializes the client's capabilities, records them
 * through the callbacks, and only then checks them against the current DMS capabilities.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using Belrera.Common;
using static Belrera.Common.Log;
using Belrera.DMSIntegration.Core;
using Belrera.DMSIntegration.Data;

namespace Belrera.DMSIntegration.DMSiMessaging
{
    public class ProcessDmsIMessageV1_4 : ProcessDmsIMessageV1_3
    {
        /// <summary>
        /// Callback object asked to approve activation and told about client capabilities; it is
        /// assigned once, in the constructor.
        /// </summary>
        protected readonly IDmsMessageCallBacks dmsMessageCallbacks;

        public ProcessDmsIMessageV1_4(IDmsMessages dmsMessageHandler, IDmsMessageCallBacks dmsMessageCallbacks)
            : base(dmsMessageHandler)
        {
            this.dmsMessageCallbacks = dmsMessageCallbacks;
        }

        public override decimal MessageVersion => 1.4m;

        protected override XPathNavigator ProcessActivateMessage(string messageType, string messageNumber,
            string version, XPathNavigator message)
        {
            Debug.Write(XPathNavigatorHelper.NavigatorToString(message, null));
            // If the callback returns false, the reply is Rejected with the reason "Not found". If
            // it returns true, the reply is Success with no extra fields.
            if (dmsMessageCallbacks.Activate())
                return createResponse(messageType, messageNumber, version, IntegrationReturnCodes.Success.ToString(), null, null, null);
            else
                return createResponse(messageType, messageNumber, version, IntegrationReturnCodes.Rejected.ToString(), "Not found", null, null);
        }

        protected override XPathNavigator ProcessExchangeCapabilities(string messageType, string messageNumber, string version,
            XPathNavigator message)
        {
            var clientCapabilities = ReadCapabilities(message);
            // A null result means deserialization failed, so the reply is BadFormat rather than
            // Rejected.
            if (clientCapabilities == null)
                return createResponse(messageType, messageNumber, version, IntegrationReturnCodes.BadFormat.ToString(),
                    "Unknown client capabilities format.", null, null);

            // The client capabilities are recorded before the compatibility check, so the
            // callbacks receive them even when the exchange is then rejected.
            dmsMessageCallbacks.UpdateClientCapabilities(clientCapabilities);
            var (result, reason) = DMSiCapabilities.Current.CheckCompatibility(clientCapabilities);

            if (result)
            {
                var serializer = new DataContractSerializer(typeof(DMSiCapabilities),
                    new DataContractSerializerSettings
                    {
                        SerializeReadOnlyTypes = true
                    });
                using (var stringWriter = new StringWriter())
                {
                    using (var xmlWriter = new XmlTextWriter(stringWriter))
                    {
                        writeRootElement(xmlWriter, messageType, messageNumber, version, null, null);
                        serializer.WriteObject(xmlWriter, DMSiCapabilities.Current);
                        // Closes the root element that writeRootElement opened; the serialized
                        // capabilities sit inside it.
                        xmlWriter.WriteEndElement();
                    }

                    return XPathNavigatorHelper.StringToNavigator(stringWriter.ToString());
                }
            }
            else
                return createResponse(messageType, messageNumber, version, IntegrationReturnCodes.Rejected.ToString(),
                    reason, null, null);
        }

        private static ClientCapabilities ReadCapabilities(XPathNavigator message)
        {
            try
            {
                var clientCapabilitiesSerializer = new XmlSerializer(typeof(ClientCapabilities));
                // Moves the caller's navigator onto the first child, so the payload element is
                // expected directly under the message root.
                message.MoveToFirstChild();
                return (ClientCapabilities)clientCapabilitiesSerializer.Deserialize(message.ReadSubtree());
            }
            catch
            {
                // Any failure, such as a missing child or an unexpected element name, is reported
                // to the caller as null.
                return null;
            }
        }

        protected override XPathNavigator ProcessGetDmsCapabilities(string messageType, string messageNumber, string version, XPathNavigator message)
        {
            var results = new StringBuilder();
            using (StringWriter stringWriter = new StringWriter(results))
            {
                using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
                {
                    writeRootElement(xmlWriter, messageType, messageNumber, version, null, null);
                    WriteDmsCapabilities(dmsMessageHandler.DmsState, xmlWriter);
                    WriteConnectionNameAndTypes(dmsMessageHandler.DmsState, xmlWriter);
                    xmlWriter.WriteEndElement();
                }
            }
            // The buffer is read only after both writers are disposed, so the closing element and
            // any buffered output are already in it.
            return new XPathDocument(new StringReader(results.ToString())).CreateNavigator();
        }
    }
}
