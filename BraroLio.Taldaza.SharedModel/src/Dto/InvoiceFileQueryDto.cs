/*
 * Extends QueryRequest with optional invoice-file filters: file name, direction, participant code
 * and a list of invoice file ids. The two validators add no rules of their own, so checking comes
 * entirely from the QueryRequestValidator and DownloadQueryRequestValidator bases.
 */
using BraroLio.Portal.Model;

namespace BraroLio.Taldaza.SharedModel.Dto
{ 
    public class InvoiceFileQueryDto : QueryRequest
    {
        public string? FileName { get; set; }

        public string? Direction { get; set; }

        public string? ParticipantCode { get; set; }

        public int[]? InvoiceFileIdList { get; set; } = null;
    }

    public class InvoiceFileQueryRequestValidator : QueryRequestValidator<InvoiceFileQueryDto>
    {
        public InvoiceFileQueryRequestValidator()
        {
        }
    }

    public class InvoiceFileDownLoadQueryValidator : DownloadQueryRequestValidator<InvoiceFileQueryDto>
    {
        public InvoiceFileDownLoadQueryValidator()
        {
        }
    }
}
