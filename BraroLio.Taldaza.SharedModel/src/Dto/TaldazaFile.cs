/*
 * Moves file records between the Models.TaldazaFile entity and callers, with a shared base shape,
 * an upload DTO with its validator, and empty update types. TaldazaFileDataDto is built in memory
 * by an explicit cast that also converts each attached invoice file. TaldazaFileItemDto.Select
 * instead projects an IQueryable, so its id lists and record counts are computed inside the query.
 * FileType then classifies each projected item from those lists.
 */
using FluentValidation;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Dto
{
    public class TaldazaFileBaseDto
    {
        public int FileId { get; set; }
        public int OrgId { get; set; }
        public string Url { get; set; } = string.Empty;
        public string FileName { get; set; } = string.Empty;
        public string Container { get; set; } = string.Empty;
        /// <summary>
        /// Both mappings here copy FileLocation, and the cast also copies it into Location, so the
        /// two properties hold the same value after a cast.
        /// </summary>
        public string? Location { get; set; } = string.Empty;
        public string FileLocation { get; set; } = string.Empty;

        public DateTime? CreatedOnUtc { get; set; }
        public DateTime? ModifiedOnUtc { get; set; }
    }

    public class TaldazaFileUploadDtoValidator : AbstractValidator<TaldazaFileUploadDto>
    {
        public TaldazaFileUploadDtoValidator()
        {
            // NotEmpty rejects null as well as empty strings, so both FileName and FileData must
            // carry content.
            RuleFor(x => x.FileName).NotEmpty();
            RuleFor(x => x.FileData).NotEmpty();
            RuleFor(x => x.Source).NotNull();
        }
    }
    public class TaldazaFileUploadDto
    {
        public string? FileName { get; set; }
        public string? FileData { get; set; }

        /// <summary>
        /// Callers that omit Source get UserUpload.
        /// </summary>
        public eTaldazaFileUploadSource Source { get; set; } = eTaldazaFileUploadSource.UserUpload;

        /// <summary>
        /// Uploads that do not set a content type are treated as CSV.
        /// </summary>
        public string ContentType { get; set; } = "text/csv";
    }
    public class TaldazaFileDataDto : TaldazaFileBaseDto
    {
        /// <summary>
        /// Copies the scalar fields one by one; Url is not assigned here, so it keeps its empty
        /// default. Each invoice file is converted through InvoiceFileDataDto's own explicit cast.
        /// </summary>
        public static explicit operator TaldazaFileDataDto(Models.TaldazaFile v)
        {
            TaldazaFileDataDto dto = new TaldazaFileDataDto()
            {
                FileId = v.FileId,
                OrgId = v.OrgId,
                FileName = v.FileName,
                Container = v.Container,
                FileLocation = v.FileLocation,
                CreatedOnUtc = v.CreatedOnUtc,
                ModifiedOnUtc = v.ModifiedOnUtc,
                Location = v.FileLocation,
            };

            // When the entity's InvoiceFiles is null, the initializer's empty list is kept, so the
            // DTO's collection is never null after this cast.
            if (v.InvoiceFiles != null)
            {
                dto.InvoiceFiles = v.InvoiceFiles.Select(x => (InvoiceFileDataDto)x).ToList();
            }

            return dto;
        }

        public ICollection<InvoiceFileDataDto> InvoiceFiles { get; set; } = new List<InvoiceFileDataDto>();
    }

    public class TaldazaFileItemDto : TaldazaFileBaseDto
    {
        public bool IsError { get; set; }
        public string Reason { get; set; } = string.Empty;
        public string DownloadUrl { get; set; } = string.Empty;

        public List<int> InvoiceFileIds { get; set; } = new List<int>();
        public List<int> DisputeNotificationFileIds { get; set; } = new List<int>();
        public List<int> DisputeNotificationAdviceFileIds { get; set; } = new List<int>();
        public List<int> RemittanceFileIds { get; set; } = new List<int>();

        public int InvoiceRecordCount { get; set; }
        public int DisputeRecordCount { get; set; }
        public int RemittanceRecordCount { get; set; }
        /// <summary>
        /// Checks run in a fixed priority, so the first non-empty list wins. For example, a file
        /// with RemittanceFileIds {7} and IsError true reports REMITTANCE, not FAILED. IsError is
        /// consulted only when all four id lists are empty. This property is computed after the
        /// Select projection has run, not inside the query.
        /// </summary>
        public string FileType
        {
            get
            {
                if (this.InvoiceFileIds.Count > 0) return "INVOICE";
                if (this.RemittanceFileIds.Count > 0) return "REMITTANCE";
                if (this.DisputeNotificationFileIds.Count > 0) return "DISPUTE";
                if (this.DisputeNotificationAdviceFileIds.Count > 0) return "DISPUTE_ADVICE";
                if (this.IsError) return "FAILED";
                return "PROCESSING";
            }
        }

        /// <summary>
        /// The lambda is an expression over IQueryable, so the query provider translates the nested
        /// selects and sums. A null IsError becomes false. Dispute notification files are split by
        /// content: those with dispute details go to one list and those with update advices go to
        /// the other, so a file having both appears in both. DisputeRecordCount sums RecordCount
        /// over every dispute notification file, whether or not it made either list.
        /// InvoiceRecordCount counts summaries across all invoice files.
        /// </summary>
        public static IQueryable<TaldazaFileItemDto> Select(IQueryable<Models.TaldazaFile> source)
        {
            return source
                .Select(v => new TaldazaFileItemDto
                {
                    FileId = v.FileId,
                    OrgId = v.OrgId,
                    FileName = v.FileName,
                    Container = v.Container,
                    FileLocation = v.FileLocation,
                    CreatedOnUtc = v.CreatedOnUtc,
                    ModifiedOnUtc = v.ModifiedOnUtc,
                    IsError = v.IsError ?? false,
                    Reason = v.Reason,
                    InvoiceFileIds = v.InvoiceFiles.Select(x => x.InvoiceFileId).ToList(),
                    DisputeNotificationFileIds = v.DisputeNotificationFiles.Where(x => x.DisputeDetails.Any()).Select(x => x.DisputeFileId).ToList(),
                    DisputeNotificationAdviceFileIds = v.DisputeNotificationFiles.Where(x => x.DisputeUpdateAdvices.Any()).Select(x => x.DisputeFileId).ToList(),
                    RemittanceFileIds = v.RemittanceFiles.Select(x => x.RemittanceFileId).ToList(),

                    InvoiceRecordCount = v.InvoiceFiles.SelectMany(x => x.InvoiceSummaries.Select(y => y.InvoiceSummaryId)).Count(),
                    DisputeRecordCount = v.DisputeNotificationFiles.Sum(x => x.RecordCount),
                    RemittanceRecordCount = v.RemittanceFiles.Sum(x => x.RemittanceRecordCount),
                });
        }
    }

    /// <summary>
    /// Has no properties, and its validator declares no rules, so every instance passes validation.
    /// </summary>
    public class TaldazaFileUpdateDto
    {
    }

    public class TaldazaFileUpdateDtoValidator : AbstractValidator<TaldazaFileUpdateDto>
    {
        public TaldazaFileUpdateDtoValidator()
        {

        }
    }
}
