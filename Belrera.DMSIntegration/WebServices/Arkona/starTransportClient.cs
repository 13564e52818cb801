namespace Belrera.DMSIntegration.WebServices.Arkona
{
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.Xml;
    using System.Xml.Serialization;

    // Client side of the STAR 2005/10 web-services transport contract (starTransport.cs).
    // The endpoint comes from the program's config: system.serviceModel/client/endpoint contract="Arkona.starTransport".

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [XmlTypeAttribute(Namespace="http://www.starstandards.org/webservices/2005/10/transport")]
    public partial class PayloadManifest
    {
        [XmlElementAttribute("manifest")]
        public Manifest[] manifest;
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [XmlTypeAttribute(Namespace="http://www.starstandards.org/webservices/2005/10/transport")]
    public partial class Manifest
    {
        [XmlAttributeAttribute()]
        public string contentID;

        [XmlAttributeAttribute()]
        public string namespaceURI;

        [XmlAttributeAttribute()]
        public string element;

        [XmlAttributeAttribute()]
        public string relatedID;

        [XmlAttributeAttribute()]
        public string version;
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [XmlTypeAttribute(Namespace="http://www.starstandards.org/webservices/2005/10/transport")]
    public partial class Payload
    {
        [XmlElementAttribute("content")]
        public Content[] content;
    }

    [GeneratedCodeAttribute("System.Xml", "4.0.0.0")]
    [XmlTypeAttribute(Namespace="http://www.starstandards.org/webservices/2005/10/transport")]
    public partial class Content
    {
        [XmlAnyElementAttribute()]
        public XmlElement Any;

        [XmlAttributeAttribute()]
        public string id;
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="ProcessMessage", WrapperNamespace="http://www.starstandards.org/webservices/2005/10/transport", IsWrapped=true)]
    public partial class ProcessMessageRequest
    {
        [MessageHeaderAttribute(Namespace="http://www.starstandards.org/webservices/2005/10/transport")]
        public PayloadManifest payloadManifest;

        [MessageBodyMemberAttribute(Namespace="http://www.starstandards.org/webservices/2005/10/transport", Order=0)]
        public Payload payload;
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="ProcessMessageResponse", WrapperNamespace="http://www.starstandards.org/webservices/2005/10/transport", IsWrapped=true)]
    public partial class ProcessMessageResponse
    {
        [MessageHeaderAttribute(Namespace="http://www.starstandards.org/webservices/2005/10/transport")]
        public PayloadManifest payloadManifest;

        [MessageBodyMemberAttribute(Namespace="http://www.starstandards.org/webservices/2005/10/transport", Order=0)]
        public Payload payload;
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class starTransportClient : ClientBase<starTransport>, starTransport
    {
        public starTransportClient()
        {
        }

        ProcessMessageResponse starTransport.ProcessMessage(ProcessMessageRequest request)
        {
            return base.Channel.ProcessMessage(request);
        }

        public void ProcessMessage(ref PayloadManifest payloadManifest, ref Payload payload)
        {
            ProcessMessageRequest inValue = new ProcessMessageRequest();
            inValue.payloadManifest = payloadManifest;
            inValue.payload = payload;
            ProcessMessageResponse retVal = ((starTransport)(this)).ProcessMessage(inValue);
            payloadManifest = retVal.payloadManifest;
            payload = retVal.payload;
        }
    }
}
