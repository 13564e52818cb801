/*
 * Contracts for building Lanromex XML from a DMSi object and copying Lanromex XML elements into
 * DMSi data rows.
 */
using System.Data;
using System.Xml;

namespace Belrera.DMSIntegration.WebServices.LanromexEurope
{
    internal interface ILanromexMessageBuilder<T>
    {
        XmlDocument Build(T dmsiObject);
    }

    public interface ILanromexXmlMapper
    {
        void FromLanromexToDMSi(XmlElement lanromexXml, DataRow dmsiRow);
    }
}
