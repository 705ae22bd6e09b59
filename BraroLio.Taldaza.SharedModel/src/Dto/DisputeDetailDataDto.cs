/*
 * Shapes dispute detail records for reading: a shared base of amounts, codes and links, and two
 * derived types that fill it in different ways. DisputeDetailDataDto is cast from a loaded
 * DisputeDetail and adds the invoice id and the line's rate and tariff codes. DisputeDetailItemDto
 * can be projected inside an IQueryable, or cast from a loaded entity or from a
 * DisputeDetailDataDto. Each path fills a different subset of fields, and any field a path leaves
 * out keeps its default.
 */
using System.Linq.Expressions;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.SharedModel.Dto;

public class DisputeDetailBaseDto
{
    public int DisputeDetailId { get; set; }

    public int OrgId { get; set; }

    public int? DisputeNotificationFileId { get; set; }

    public int InvoiceLineId { get; set; }

    public int InvoiceId { get; set; }

    public eTaldazaRecordType RecordTypeId { get; set; }

    public string ReasonCode { get; set; } = string.Empty;

    public decimal AmountExclGst { get; set; }

    public decimal GstAmount { get; set; }

    public decimal AmountIncGst { get; set; }

    public string GstIndicator { get; set; } = string.Empty;

    public eDisputeDetailStatus StatusCode { get; set; }

    public string ReasonComment { get; set; } = string.Empty;

    public eTaldazaJurisdictionCode? JurisdictionId { get; set; }

    public string NetworkRateCode { get; set; } = string.Empty;

    public string TariffCode { get; set; } = string.Empty;

    public DateOnly CreatedDate { get; set; }
}


public class DisputeDetailDataDto
    : DisputeDetailBaseDto
{
    /// <summary>
    /// InvoiceLine must be loaded, since InvoiceId is read from it without a null check and the
    /// cast throws otherwise.
    /// </summary>
    public static explicit operator DisputeDetailDataDto(Models.DisputeDetail v)
    {
        return new DisputeDetailDataDto
        {
            DisputeDetailId = v.DisputeDetailId,
            OrgId = v.OrgId,
            DisputeNotificationFileId = v.DisputeNotificationFileId,
            InvoiceLineId = v.InvoiceLineId,
            InvoiceId = v.InvoiceLine.InvoiceId,
            JurisdictionId = v.JurisdictionId,
            RecordTypeId = v.RecordTypeId,
            ReasonCode = v.ReasonCode,
            AmountExclGst = v.AmountExclGst,
            GstAmount = v.GstAmount,
            AmountIncGst = v.AmountIncGst,
            GstIndicator = v.GstIndicator,
            StatusCode = v.StatusCode,
            ReasonComment = v.ReasonComment,
            NetworkRateCode = v.InvoiceLine?.NetworkRateCode,
            TariffCode = v.InvoiceLine?.TariffCode,
            CreatedDate = v.CreateDate
        };
    }
}

public class DisputeDetailItemDto
    : DisputeDetailBaseDto
{
    /// <summary>
    /// Expression trees cannot contain ?., so InvoiceLine is read directly and null handling is
    /// left to the LINQ provider's translation. Only the listed columns are requested.
    /// DisputeTaldazaFileId and LineIdentifier are not set and keep their defaults.
    /// </summary>
    public static IQueryable<DisputeDetailItemDto> Select(IQueryable<Models.DisputeDetail> source)
    {
        return source.Select(v => new DisputeDetailItemDto()
        {
            DisputeDetailId = v.DisputeDetailId,
            OrgId = v.OrgId,
            InvoiceId = v.InvoiceLine.InvoiceId,
            DisputeNotificationFileId = v.DisputeNotificationFileId,
            InvoiceLineId = v.InvoiceLineId,
            JurisdictionId = v.JurisdictionId,
            RecordTypeId = v.RecordTypeId,
            ReasonCode = v.ReasonCode,
            CreatedDate = v.CreateDate,
            AmountExclGst = v.AmountExclGst,
            GstAmount = v.GstAmount,
            AmountIncGst = v.AmountIncGst,
            GstIndicator = v.GstIndicator,
            StatusCode = v.StatusCode,
            ReasonComment = v.ReasonComment,
            NetworkRateCode = v.InvoiceLine.NetworkRateCode,
            TariffCode = v.InvoiceLine.TariffCode,

        });
    }
    /// <summary>
    /// Works on an already loaded entity. A missing notification file gives a file id of 0, and a
    /// missing InvoiceLine gives an empty LineIdentifier. InvoiceId, NetworkRateCode and TariffCode
    /// are not set here.
    /// </summary>
    public static explicit operator DisputeDetailItemDto(Models.DisputeDetail v)
    {
        return new DisputeDetailItemDto
        {
            DisputeDetailId = v.DisputeDetailId,
            OrgId = v.OrgId,
            DisputeNotificationFileId = v.DisputeNotificationFileId,
            DisputeTaldazaFileId = v.DisputeNotificationFile?.FileId ?? 0,
            InvoiceLineId = v.InvoiceLineId,
            JurisdictionId = v.JurisdictionId,
            RecordTypeId = v.RecordTypeId,
            ReasonCode = v.ReasonCode,
            AmountExclGst = v.AmountExclGst,
            GstAmount = v.GstAmount,
            AmountIncGst = v.AmountIncGst,
            GstIndicator = v.GstIndicator,
            StatusCode = v.StatusCode,
            ReasonComment = v.ReasonComment,
            LineIdentifier = v.InvoiceLine?.LineIdentifier ?? string.Empty,
            CreatedDate = v.CreateDate
        };
    }

    /// <summary>
    /// Copies only the base fields without InvoiceId, CreatedDate, NetworkRateCode and TariffCode.
    /// Those keep their defaults; for example, CreatedDate stays default(DateOnly).
    /// </summary>
    public static explicit operator DisputeDetailItemDto(DisputeDetailDataDto v)
    {
        return new DisputeDetailItemDto
        {
            DisputeDetailId = v.DisputeDetailId,
            OrgId = v.OrgId,
            DisputeNotificationFileId = v.DisputeNotificationFileId,
            InvoiceLineId = v.InvoiceLineId,
            JurisdictionId = v.JurisdictionId,
            RecordTypeId = v.RecordTypeId,
            ReasonCode = v.ReasonCode,
            AmountExclGst = v.AmountExclGst,
            GstAmount = v.GstAmount,
            AmountIncGst = v.AmountIncGst,
            GstIndicator = v.GstIndicator,
            StatusCode = v.StatusCode,
            ReasonComment = v.ReasonComment,
        };
    }
    /// <summary>
    /// Id of the file behind the notification file, 0 when there is none; only the entity cast sets
    /// it.
    /// </summary>
    public int DisputeTaldazaFileId { get; set; }
    /// <summary>
    /// None of the conversions here set it, so it stays empty unless a caller assigns it.
    /// </summary>
    public string JurisdictionCode { get; set; } = string.Empty;

    /// <summary>
    /// Only the entity cast fills this, from the loaded InvoiceLine.
    /// </summary>
    public string LineIdentifier { get; set; } = string.Empty;


}
