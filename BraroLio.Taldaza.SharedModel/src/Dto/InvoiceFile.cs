/*
 * Converts invoice file records in both directions. An entity becomes a read DTO that also carries
 * its invoice summaries, each converted through the summary DTO's own explicit cast. A create DTO
 * becomes a new entity that carries the header fields only. The read DTO takes its header fields
 * from a shared base class; the create DTO declares the same fields again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Taldaza.SharedModel.Dto
{
    /// <summary>
    /// Holds the header fields of the read DTO. InvoiceFileCreateDto declares the same fields
    /// separately rather than inheriting them, so a new header field has to be added to both.
    /// </summary>
    public class InvoiceFileBaseDto
    {
        public int OrgId { get; set; }
        public eTaldazaJurisdictionCode? JurisdictionId { get; set; }

        public string FileName { get; set; } = string.Empty;
        public int FileId { get; set; }
        public int DistributorId { get; set; }
        public DateTime InvoiceFileTimestamp { get; set; }
        public int StatusId { get; set; }
        public string Direction { get; set; } = string.Empty;
        public int InvoiceDetailRecordCount { get; set; }
        public int InvoiceRecordCount { get; set; }
        public int ServiceChargeRecordCount { get; set; }
        public int TaldazaRecordCount { get; set; }
        public decimal TotalAmountExclGst { get; set; }
        public decimal TotalGstPayable { get; set; }
        public decimal TotalPayble { get; set; }
        public DateTime? ReceivedAtUtc { get; set; }
        public DateTime? ProcessedAtUtc { get; set; }
        public int? AckId { get; set; }
    }

    public class InvoiceFileDataDto : InvoiceFileBaseDto
    {
        public int InvoiceFileId { get; set; }
        public ICollection<InvoiceSummaryDataDto> Invoices { get; set; } = new List<InvoiceSummaryDataDto>();

        /// <summary>
        /// First copies the header fields, then converts the nested summaries in a separate step.
        /// </summary>
        public static explicit operator InvoiceFileDataDto(Models.InvoiceFile v)
        {
            InvoiceFileDataDto d= new InvoiceFileDataDto()
            {
                InvoiceFileId = v.InvoiceFileId,
                JurisdictionId = v.JurisdictionId,
                FileName = v.FileName,
                FileId = v.FileId,
                OrgId = v.OrgId,
                DistributorId = v.DistributorId,
                InvoiceFileTimestamp = v.InvoiceFileTimestamp,
                StatusId = v.StatusId,
                Direction = v.Direction,
                InvoiceDetailRecordCount = v.InvoiceDetailRecordCount,
                InvoiceRecordCount = v.InvoiceRecordCount,
                ServiceChargeRecordCount = v.ServiceChargeRecordCount,
                TaldazaRecordCount = v.TaldazaRecordCount,
                TotalAmountExclGst = v.TotalAmountExclGst,
                TotalGstPayable = v.TotalGstPayable,
                TotalPayble = v.TotalPayble,
                ReceivedAtUtc = v.ReceivedAtUtc,
                ProcessedAtUtc = v.ProcessedAtUtc,
                AckId = v.AckId,
            };

            // When the entity has no summary collection, Invoices keeps the empty list from its
            // initializer. A converted DTO therefore never has a null Invoices.
            if (v.InvoiceSummaries != null)
            {
                // ToList gives the DTO its own list. Changes made to the entity's collection after
                // conversion do not appear in it.
                d.Invoices = v.InvoiceSummaries.Select(x => (InvoiceSummaryDataDto)x).ToList();
            }

            return d;
        }


    }

    /// <summary>
    /// Carries the header fields of a new invoice file plus its invoice summaries and the upload
    /// source.
    /// </summary>
    public class InvoiceFileCreateDto
    {
        public int OrgId { get; set; }
        public eTaldazaJurisdictionCode? JurisdictionId { get; set; }

        public string FileName { get; set; }
        public int FileId { get; set; }
        public int DistributorId { get; set; }
        public DateTime InvoiceFileTimestamp { get; set; }
        public int StatusId { get; set; }
        public string Direction { get; set; }
        public int InvoiceDetailRecordCount { get; set; }
        public int InvoiceRecordCount { get; set; }
        public int ServiceChargeRecordCount { get; set; }
        public int TaldazaRecordCount { get; set; }
        public decimal TotalAmountExclGst { get; set; }
        public decimal TotalGstPayable { get; set; }
        public decimal TotalPayble { get; set; }
        public DateTime? ReceivedAtUtc { get; set; }
        public DateTime? ProcessedAtUtc { get; set; }
        public int? AckId { get; set; }

        /// <summary>
        /// The cast to InvoiceFile does not read this list.
        /// </summary>
        public List<TaldazaInvoiceSummaryCreateDto> Invoices { get; set; } = new List<TaldazaInvoiceSummaryCreateDto>();

        public eTaldazaFileUploadSource FileSourceId { get; set; }

        /// <summary>
        /// OrgId and Invoices are not copied, so the new entity keeps its default OrgId and starts
        /// with no summaries from this DTO.
        /// </summary>
        public static explicit operator InvoiceFile(InvoiceFileCreateDto dto)
        {
            return new InvoiceFile()
            {
                JurisdictionId = dto.JurisdictionId,
                FileName = dto.FileName,
                FileId = dto.FileId,
                DistributorId = dto.DistributorId,
                InvoiceFileTimestamp = dto.InvoiceFileTimestamp,
                StatusId = dto.StatusId,
                Direction = dto.Direction,
                InvoiceDetailRecordCount = dto.InvoiceDetailRecordCount,
                InvoiceRecordCount = dto.InvoiceRecordCount,
                ServiceChargeRecordCount = dto.ServiceChargeRecordCount,
                TaldazaRecordCount = dto.TaldazaRecordCount,
                TotalAmountExclGst = dto.TotalAmountExclGst,
                TotalGstPayable = dto.TotalGstPayable,
                TotalPayble = dto.TotalPayble,
                ReceivedAtUtc = dto.ReceivedAtUtc,
                ProcessedAtUtc = dto.ProcessedAtUtc,
                AckId = dto.AckId,
                FileSourceId = (int)dto.FileSourceId,
            };
        }
    }
}
