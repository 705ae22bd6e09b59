/*
 * Declares converting XML text into MarketStandingData or a requested type, and parsing text into
 * an XmlDocument.
 */
using System.Xml;
using BraroLio.MarketIntegration.Domain;

namespace BraroLio.MarketIntegration.Interfaces
{
    public interface IXmlProcess
    {
        MarketStandingData ConvertFromXml(string xml);
        T ConvertFromXml<T>(string xml);

        XmlDocument StringToXml(string xml);
    }

   

}
