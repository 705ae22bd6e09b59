/*
 * Maps an XML ReportResponse root through XmlSerializer attributes: a version attribute, four
 * child elements, and any loose text directly under the root.
 */
using System.Xml.Serialization;

namespace BraroLio.Portal.Model.Models.ExternalOrgs.AemoMarketModels;

[XmlRoot("ReportResponse")]
public class MDMTLevel3SettlementReconciliationReportResponse
{
    [XmlAttribute("version")]
    public string Version { get; set; } = string.Empty;
    [XmlElement("ReportParameters")]
    public Level3ReportParameters ReportParameters { get; set; } = new Level3ReportParameters();
    [XmlElement("ResultBlock")]
    public ResultBlock ResultBlock { get; set; } = new ResultBlock();
    [XmlElement("ReportResults")]
    public ReportResults ReportResults { get; set; } = new ReportResults();
    [XmlElement("Event")]
    public ReportEvent Event { get; set; } = new ReportEvent();

    /// <summary>
    /// Every child object starts non-null, so a response missing an element deserialises to an
    /// empty object rather than null.
    /// </summary>
    [XmlText]
    public string Text { get; set; } = string.Empty;
}
