/*
 * Defines plain data carriers for dispute advice (914) records at three stages: the raw text
 * profile read from a file, the create shape grouped under a file header, and the stored detail
 * line with its ids. It also defines the filter used for dispute summary queries.
 * TaldazaDisputeAdviceDetailProfileDto is filled by To914DisputeStatusAdviceProfile in
 * TaldazaDtoExtensions. The types hold no logic of their own.
 */
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Portal.Model;

namespace BraroLio.Taldaza.SharedModel.Dto
{
    #region Lower level detail layer DTOs

    /// <summary>
    /// DTO representing a single dispute advice line (914 record internal)
    /// </summary>
    public class DisputeAdviceDetailDto
    {
        /// <summary>
        /// Row identity of a stored advice line; the create DTO below has no counterpart field.
        /// </summary>
        public int DisputeAdviceDetailId { get; set; }

        public string? RecordType { get; set; }
        public int OrgId { get; set; }
        public int InvoiceId { get; set; }
        public int InvoiceLineId { get; set; }
        public string InvoiceNumber { get; set; }
        public string InvoiceLineItemIdentifier { get; set; }
        public string Nmi { get; set; }
        public string NmiChecksum { get; set; }
        public string? Comments { get; set; }
        /// <summary>
        /// Typed as nullable text here, while the create DTO types it as eDisputeStatus and the
        /// file profile holds raw text, so moving between these shapes needs a conversion step.
        /// </summary>
        public string? NewDisputeStatusCode { get; set; }

    }


    /// <summary>
    /// One advice line as carried in DisputeAdviceFileCreateDto.Details; unlike the stored detail
    /// it has no row id or OrgId, since the file header carries OrgId.
    /// </summary>
    public class DisputeAdviceDetailCreateDto
    {
        public string? RecordType { get; set; }

        public int InvoiceId { get; set; }
        public int InvoiceLineId { get; set; }
        public string InvoiceNumber { get; set; }
        public string InvoiceLineItemIdentifier { get; set; }
        public string Nmi { get; set; }
        public string NmiChecksum { get; set; }
        public string? Comments { get; set; }
        public eDisputeStatus NewDisputeStatusCode { get; set; }
    }

    /// <summary>
    /// DTO representing a single dispute advice line (914 record internal) derived from TALDAZA dispute advice file
    /// </summary>
    public class TaldazaDisputeAdviceDetailProfileDto
    {
        public string RecordType { get; set; }
        public string InvoiceNumber { get; set; }
        public string InvoiceLineItemIdentifier { get; set; }
        public string Nmi { get; set; }
        public string NmiChecksum { get; set; }
        public string? Comments { get; set; }
        /// <summary>
        /// Holds column 5 of the 914 row exactly as read, with no mapping to a status enum.
        /// </summary>
        public string NewDisputeStatusCode { get; set; }
    }

    #endregion

    #region Mid-level header layer DTOs

    /// <summary>
    /// DTO representing a submitted dispute advice file header
    /// </summary>
    public class DisputeAdviceFileCreateDto
    {
        public eTaldazaJurisdictionCode? JurisdictionId { get; set; }
        public int OrgId { get; set; }  // Retailer Org 
        public string FileName { get; set; }
        public int FileId { get; set; } // Source invoice file Id
        public int DistributorId { get; set; }
        /// <summary>
        /// Set independently of Details; the class does not derive it from Details.Count.
        /// </summary>
        public int DisputeAdviceDetailCount { get; set; }
        public DateTime InvoiceFileTimestamp { get; set; }
        public DateOnly PeriodStartDate { get; set; }
        public DateOnly PeriodEndDate { get; set; }

        /// <summary>
        /// Starts as an empty list, so lines can be added without a null check unless a caller
        /// assigns null.
        /// </summary>
        public List<DisputeAdviceDetailCreateDto> Details { get; set; } = new();
    }
    #endregion

    #region Query.Response DTOs
    /// <summary>
    /// Query criteria used for Dispute summary result retrieval
    /// </summary>
    public class DisputeSummaryQueryDto : QueryRequest
    {
        public string? Distributor { get; set; }
        /// <summary>
        /// Both filters are nullable, so either may be left unset.
        /// </summary>
        public eDisputeDetailStatus? Status { get; set; }
    }
    #endregion
}
