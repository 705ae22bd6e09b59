/*
 * Rolls one invoice summary and the dispute details across all its line items into a single view.
 * Totals come straight from the summary. Reason codes, status codes, detail rows and notification
 * file names are gathered from the details and joined into comma-separated text. The cast
 * enumerates InvoiceLineItems and each item's DisputeDetails without null checks, so both must be
 * loaded.
 */
namespace BraroLio.Taldaza.SharedModel.Dto;

public class DisputeSummaryDto
{
    public int InvoiceSummaryId { get; set; }

    public string Nmi { get; set; } = string.Empty;

    public string DistributorCode { get; set; } = string.Empty;

    public string InvoiceNumber { get; set; } = string.Empty;

    public DateOnly? InvoiceDate { get; set; }

    public decimal DisputeAmountExclGst { get; set; }

    // This is Gst amount
    public decimal DisputeGstAmount { get; set; }

    public decimal DisputeAmountIncGst { get; set; }

    public string ReasonCodes { get; set; } = string.Empty;

    /// <summary>
    /// Stays null, like StatusCodesString, when the invoice has no dispute details.
    /// </summary>
    public List<Enums.eDisputeDetailStatus> StatusCodes { get; set; }

    public string StatusCodesString { get; set; }

    public string DisputeFiles { get; set; } = string.Empty;

    public List<DisputeDetailItemDto> DisputeDetails { get; set; } = new List<DisputeDetailItemDto>();

    public static explicit operator DisputeSummaryDto(Models.InvoiceSummary v)
    {
        var dispute = new DisputeSummaryDto
        {
            InvoiceSummaryId = v.InvoiceSummaryId,
            Nmi = v.Nmi,
            DistributorCode = v.InvoiceFile?.Distributor?.DistributorCode ?? string.Empty,
            InvoiceNumber = v.InvoiceNumber,
            DisputeAmountExclGst = v.DisputeAmountExclGst,
            DisputeGstAmount = v.DisputeAmountGst,
            DisputeAmountIncGst = v.DisputeAmountInclGst,
            InvoiceDate = v.InvoiceDate
        };

        var hasDisputeLines = v.InvoiceLineItems.Any(x => x.DisputeDetails.Count() > 0);

        if (v.InvoiceLineItems.Any() && hasDisputeLines)
        {
            // Flattens details across items: items with 0, 2 and 1 details give three rows. Codes
            // are deduplicated before joining, so reasons A, B, A become "A, B".
            var allDispute = v.InvoiceLineItems.SelectMany(x => x.DisputeDetails).ToList();

            dispute.ReasonCodes = string.Join(", ", allDispute.Select(x => x.ReasonCode).Distinct());
            dispute.StatusCodes = allDispute.Select(x => x.StatusCode).Distinct().ToList();
            // Joining enums writes their member names.
            dispute.StatusCodesString = string.Join(", ", dispute.StatusCodes);
            // Each row goes through the DisputeDetailItemDto entity cast, so unloaded notification
            // files or lines come out as 0 and empty.
            dispute.DisputeDetails = allDispute.Select(x => (DisputeDetailItemDto)x).ToList();
        }

        // Keeps only details with a positive notification file id and a loaded notification, then
        // only loaded files with a positive FileId. Names are deduplicated, so two details sharing
        // one file list it once.
        var notificationFiles = v
                                    .InvoiceLineItems.SelectMany(x => x.DisputeDetails)
                                    .Where(x => x.DisputeNotificationFileId > 0 && x.DisputeNotificationFile != null)
                                    .Select(x => x.DisputeNotificationFile)
                                    .Where(x => x.File != null && x.FileId > 0)
                                    .Select(x => x.File)
                                    .ToList();

        if (notificationFiles.Any())
        {
            dispute.DisputeFiles = string.Join(", ", notificationFiles.Select(x => x.FileName).Distinct());
        }

        return dispute;
    }
}
