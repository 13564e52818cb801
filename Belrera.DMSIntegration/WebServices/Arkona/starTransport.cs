namespace Belrera.DMSIntegration.WebServices.Arkona
{
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    using System.Xml.Serialization;

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace="http://www.starstandards.org/webservices/2005/10/transport/bindings", ConfigurationName="Arkona.starTransport")]
    public interface starTransport
    {
        [OperationContractAttribute(Action="http://www.starstandards.org/webservices/2005/10/transport/operations/ProcessMessage", ReplyAction="*")]
        [XmlSerializerFormatAttribute()]
        ProcessMessageResponse ProcessMessage(ProcessMessageRequest request);
    }
}
