/*
 * Carries the filters for listing files: optional name, container, location and timestamp fields,
 * from/to bounds for file and participant ids, and an explicit id list. Both validators keep only
 * the rules of their generic bases.
 */
using BraroLio.Portal.Model;

namespace BraroLio.Taldaza.SharedModel.Dto
{
    public class TaldazaFileQueryDto : QueryRequest
    {
        public string? ParticipantCode { get; set; }
        public string? FileName { get; set; }
        public string? Container { get; set; }
        public string? FileLocation { get; set; }
        public DateTime? CreatedOnUtc { get; set; }
        public DateTime? ModifiedOnUtc { get; set; }
        public int? FromFileId { get; set; }
        public int? ToFileId { get; set; }
        public int? FromParticipantId { get; set; }
        public int? ToParticipantId { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null, so callers can test Count without a null
        /// check.
        /// </summary>
        public List<int> FileIds { get; set; } = new List<int>();
    }

    public class TaldazaFileQueryRequestValidator : QueryRequestValidator<TaldazaFileQueryDto>
    {
        public TaldazaFileQueryRequestValidator()
        {
        }
    }

    public class TaldazaFileDownLoadQueryValidator : DownloadQueryRequestValidator<TaldazaFileQueryDto>
    {
        public TaldazaFileDownLoadQueryValidator()
        {
        }
    }
}
