/*
 * Defines serialization shapes for market report exchanges. XmlSerializer classes cover report
 * parameters, an event code with its explanation, report results carrying CSV data, and block
 * counters. A CsvHelper row type covers transactions. XmlRoot, XmlElement and XmlAttribute fix the
 * XML names that each property binds to.
 */
using CsvHelper.Configuration.Attributes;
using System;
using System.Xml.Serialization;
namespace BraroLio.Portal.Model.Models.ExternalOrgs.AemoMarketModels
{
    [XmlRoot(ElementName = "ReportParameters")]
    public class Level3ReportParameters
    {
        [XmlElement(ElementName = "ReportName")]
        public string ReportName { get; set; } = string.Empty;
        [XmlElement(ElementName = "SettlementCase")]
        public int SettlementCase { get; set; }
        [XmlElement(ElementName = "FromDate")]
        public DateTime FromDate { get; set; }
        [XmlElement(ElementName = "ToDate")]
        public DateTime ToDate { get; set; }
        [XmlElement(ElementName = "LastSequenceNumber")]
        public int LastSequenceNumber { get; set; }
        [XmlElement(ElementName = "NMI")]
        public string NMI { get; set; } = string.Empty;
        /// <summary>
        /// Bound to an attribute named exactly xsi with no namespace; like the type attribute
        /// below, it keeps its empty default when absent.
        /// </summary>
        [XmlAttribute(AttributeName = "xsi")]
        public string Xsi { get; set; } = string.Empty;
        [XmlAttribute(AttributeName = "type")]
        public string Type { get; set; } = string.Empty;
        /// <summary>
        /// XmlText collects the element's own character content, separate from its child elements.
        /// </summary>
        [XmlText]
        public string Text { get; set; } = string.Empty;
    }
    [XmlRoot(ElementName = "Event")]
    public class ReportEvent
    {
        [XmlElement(ElementName = "Code")]
        public int Code { get; set; }
        [XmlElement(ElementName = "Explanation")]
        public string Explanation { get; set; } = string.Empty;

    }
    [XmlRoot(ElementName = "ReportResults")]
    public class ReportResults
    {
        [XmlAttribute(AttributeName = "xsi")]
        public string Xsi { get; set; } = string.Empty;

        [XmlAttribute(AttributeName = "type")]
        public string Type { get; set; } = string.Empty;

        /// <summary>
        /// Typed as object, so no class shape is fixed here for the CSVData element's content.
        /// </summary>
        [XmlElement(ElementName = "CSVData")]
        public object? CSVData { get; set; }
    }
    [XmlRoot(ElementName = "ResultBlock")]
    public class ResultBlock
    {
        /// <summary>
        /// Both counters come from child elements; a missing element leaves the int at 0.
        /// </summary>
        [XmlElement(ElementName = "TotalBlockNumber")]
        public int TotalBlockNumber { get; set; }

        [XmlElement(ElementName = "CurrentBlockNumber")]
        public int CurrentBlockNumber { get; set; }
    }

    /// <summary>
    /// Row type for CsvHelper with no XML mapping; its four date columns share one fixed format.
    /// </summary>
    public class TransactionDetails
    {
        public int Id { get; set; }

        /// <summary>
        /// Written as a four-digit year, month and day joined by hyphens, so the time of day is
        /// dropped on output.
        /// </summary>
        [Format("yyyy-MM-dd")]
        public DateTime CreatedUtc { get; set; }
        public string? CreatedBy { get; set; }
        public string? TypeName { get; set; }
        public string? AccountNumber { get; set; }
        public string? ParentAccountNumber { get; set; }

        [Format("yyyy-MM-dd")]
        public DateTime EffectiveDate { get; set; }
        public string? PaymentSource { get; set; }
        public string? PaymentType { get; set; }
        public string? PaymentRef { get; set; }
        public string? InvoiceNumber { get; set; }

        [Format("yyyy-MM-dd")]
        public DateTime IssueDate { get; set; }

        [Format("yyyy-MM-dd")]
        public DateTime DueDate { get; set; }
        public string? SiteRef { get; set; }
        public string? VoidedIndicator { get; set; }
        /// <summary>
        /// Money values carry no format attribute and use CsvHelper's default decimal conversion.
        /// </summary>
        public decimal Amount { get; set; }
        public decimal NewBalance { get; set; }
    }
}
