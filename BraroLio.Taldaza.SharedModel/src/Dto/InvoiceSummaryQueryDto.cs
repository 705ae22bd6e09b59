/*
 * Carries the filters for an invoice summary query, adding optional invoice, participant, status,
 * date and network-code fields to the shared QueryRequest paging shape. Its two validators have
 * empty constructors, so each applies only the rules of its generic base.
 */
using FluentValidation;
using System;
using System.Collections.Generic;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Portal.Model;

namespace BraroLio.Taldaza.SharedModel.Dto
{
    public class InvoiceSummaryQueryDto : QueryRequest
    {
        public string? ParticipantCode { get; set; }
        public string? Nmi { get; set; }
        public string? Checksum { get; set; }
        public string? InvoiceNumber { get; set; }
        public string? UniqueInvoiceNumber { get; set; }
        public DateOnly? InvoiceDate { get; set; }
        public DateOnly? DueDate { get; set; }
        public eDisputeCheckStatus? DisputeCheckStatus { get; set; }
        public string? Distributor { get; set; }
        public string? PaymentReference { get; set; }
        public eTaldazaInvoiceStatus? InvoiceSummaryStatus { get; set; }
        public DateOnly? DueBefore { get; set; }

        public IEnumerable<string>? NetworkCodes { get; set; }
    }

    /// <summary>
    /// Declares no rules of its own, so query requests are checked only by QueryRequestValidator.
    /// </summary>
    public class InvoiceSummaryQueryRequestValidator : QueryRequestValidator<InvoiceSummaryQueryDto>
    {
        public InvoiceSummaryQueryRequestValidator()
        {
        }
    }

    /// <summary>
    /// Declares no rules of its own either, so only DownloadQueryRequestValidator's checks apply to
    /// download requests.
    /// </summary>
    public class InvoiceSummaryDownLoadQueryValidator : DownloadQueryRequestValidator<InvoiceSummaryQueryDto>
    {
        public InvoiceSummaryDownLoadQueryValidator()
        {
        }
    }
}
