/*
 * Converts stored InvoiceFile records into InvoiceFileItemDto objects, either one at a time
 * through an explicit cast or in bulk as a projection over an IQueryable. The cast copies the
 * file's header fields and, when the source has a Distributor, converts it with the
 * DistributorDataDto cast. The projection copies the same header fields plus OrgId inside the
 * query expression and never sets Distributor, so each projected item keeps the default empty
 * DistributorDataDto.
 */
using BraroLio.Taldaza.SharedModel.Models;

namespace BraroLio.Taldaza.SharedModel.Dto
{ 
    public class InvoiceFileItemDto : InvoiceFileBaseDto
    {
        public int InvoiceFileId { get; set; }

        /// <summary>
        /// Builds a new DTO from one entity; each call yields a separate object, and the source is
        /// only read.
        /// </summary>
        public static explicit operator InvoiceFileItemDto(InvoiceFile v)
        {
            var dto = new InvoiceFileItemDto
            {
                InvoiceFileId = v.InvoiceFileId,
                JurisdictionId = v.JurisdictionId,
                FileName = v.FileName,
                FileId = v.FileId,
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

            // When the entity has no Distributor, the check leaves the default empty instance in
            // place, so the DTO's Distributor stays non-null either way.
            if(v.Distributor != null)
            {
                dto.Distributor = (DistributorDataDto)v.Distributor;
            }

            return dto;
        }

        /// <summary>
        /// Starts as an empty instance so readers get an object rather than null unless someone
        /// assigns null.
        /// </summary>
        public virtual DistributorDataDto Distributor { get; set; } = new DistributorDataDto();

        public static System.Linq.IQueryable<InvoiceFileItemDto> Select(IQueryable<InvoiceFile> source)
        {
            // The DTO is built with an object initializer inside the expression instead of calling
            // the explicit cast, so the whole mapping stays part of the query that the IQueryable
            // source runs.
            return source.Select(v =>new InvoiceFileItemDto
            {
                InvoiceFileId = v.InvoiceFileId,
                JurisdictionId = v.JurisdictionId,
                OrgId = v.OrgId,
                FileName = v.FileName,
                FileId = v.FileId,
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
            });
        }
    }
}
