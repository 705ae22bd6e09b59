/*
 * Defines the data shapes and validation used to read, update and query settlement cases.
 * CaseItemDto is built from a Case entity through an explicit cast. CaseUpdateDto carries optional
 * changes, and its ApplyTo writes a subset of them onto an existing Case. Two validators check
 * update payloads: one checks authorisation against the run status of the case being changed, and
 * the other checks general field ranges. CaseQueryDto adds case filters to the shared query
 * request, and its two validators add no rules beyond those of their base classes.
 */
using FluentValidation;
using BraroLio.Portal.Model;
using BraroLio.Settlements.Model.Entities;
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.Interfaces.Services;

public class CaseItemDto
{
    public int CaseId { get; set; }
    public int ParticipantId { get; set; }
    public string ParticipantCode { get; set; }
    public int? SettlementCase { get; set; }
    public int ContractYear { get; set; }
    public int WeekNo { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public string SettlementStatus { get; set; } = string.Empty;
    public SettlementRunStatus RunStatusCode { get; set; }
    public int BillRunNumber { get; set; }
    public bool LatestCase { get; set; }
    public bool CheckTniDataLoaded { get; set; }
    public bool CheckLevel1DataLoaded { get; set; }
    public bool CheckLevel2DataLoaded { get; set; }
    public bool CheckMeterDataLoaded { get; set; }
    public bool CheckDataReconciled { get; set; }
    public bool CheckInvoiceDataLoaded { get; set; }
    public bool CheckTransferPriceCalculated { get; set; }
    public bool CheckAuthorised { get; set; }
    public decimal TotalSettlementDraveDorst { get; set; }
    public decimal TotalSettlementMWh { get; set; }
    public decimal TotalMeterDataMWh { get; set; }
    public decimal DiffMWh { get; set; }
    public decimal PercentageDiff { get; set; }
    public decimal TransferDraveDorst { get; set; }
    public decimal OverallSettlementInvoiceAmount { get; set; }
    public DateTime? DueDate { get; set; }
    public string SystemComment { get; set; } = string.Empty;
    public string UserComment { get; set; } = string.Empty;

    /// <summary>
    /// Copies only CaseId, ParticipantId, ParticipantCode and SettlementCase. Every other property
    /// keeps its default unless the caller sets it afterwards, so dates are DateTime.MinValue,
    /// flags are false, totals are 0 and comments are empty.
    /// </summary>
    public static explicit operator CaseItemDto(Case v) => new CaseItemDto
    {
        CaseId = v.CaseId,
        ParticipantId = v.ParticipantId,
        ParticipantCode = v.ParticipantCode,
        SettlementCase = v.SettlementCase
    };
}

/// <summary>
/// This is a partial update payload, and a null property means that value was not supplied.
/// </summary>
public class CaseUpdateDto
{
    public int? ParticipantId { get; set; }
    public int? SettlementCase { get; set; }
    public int? ContractYear { get; set; }
    public int? WeekNo { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public string SettlementStatus { get; set; }
    public SettlementRunStatus? RunStatusCode { get; set; }
    public int? BillRunNumber { get; set; }
    public bool? LatestCase { get; set; }
    public bool? CheckTniDataLoaded { get; set; }
    public bool? CheckLevel1DataLoaded { get; set; }
    public bool? CheckLevel2DataLoaded { get; set; }
    public bool? CheckMeterDataLoaded { get; set; }
    public bool? CheckDataReconciled { get; set; }
    public bool? CheckInvoiceDataLoaded { get; set; }
    public bool? CheckTransferPriceCalculated { get; set; }
    public bool? CheckAuthorised { get; set; }
    public decimal? TotalSettlementDraveDorst { get; set; }
    public decimal? TotalSettlementMWh { get; set; }
    public decimal? TotalMeterDataMWh { get; set; }
    public decimal? DiffMWh { get; set; }
    public decimal? PercentageDiff { get; set; }
    public decimal? TransferDraveDorst { get; set; }
    public decimal? OverallSettlementInvoiceAmount { get; set; }
    public string SystemComment { get; set; }
    public string UserComment { get; set; }
    public DateTime? AuthorisedDate { get; set; }
    public string AuthorisedUserName { get; set; }
    public string AuthorisedNote { get; set; }

    /// <summary>
    /// Writes only ParticipantId and SettlementCase, and each only when it has a value; no other
    /// property of this payload is copied here.
    /// </summary>
    public void ApplyTo(Case entity)
    {
        if (ParticipantId.HasValue) entity.ParticipantId = ParticipantId.Value;
        if (SettlementCase.HasValue) entity.SettlementCase = SettlementCase.Value;
    }
}

public class CaseUpdateDtoValidator : AbstractValidator<CaseUpdateDto>
{
    /// <summary>
    /// These rules depend on the status of the case being updated, which is passed in, not on
    /// anything in the payload.
    /// </summary>
    public CaseUpdateDtoValidator(SettlementRunStatus caseStatus)
    {
        RuleFor(dto => dto.SettlementCase).GreaterThan(0).WithMessage("Invalid settlement case");
        RuleFor(dto => dto.ParticipantId).GreaterThan(0).WithMessage("Invalid participant");
        // Fails whenever CheckAuthorised is sent as false, while null or true passes.
        RuleFor(dto => dto.CheckAuthorised).Must((dto,checkAuthorised) => !dto.CheckAuthorised.HasValue || dto.CheckAuthorised.Value)
            .WithMessage("Authorized must be checked");
        RuleFor(dto => dto.CheckAuthorised).Must((dto,checkAuthorised) => !dto.CheckAuthorised.HasValue ||
                                                                          caseStatus != SettlementRunStatus.Final ||
                                                                          dto.CheckAuthorised.Value)
            .WithMessage("Only final Case can be authorized");
        // The note, date and user name are required, and the case status must be Final, only when
        // authorisation is requested as true. For example, true with all three filled passes for a
        // Final case, but the same payload fails against any other status.
        When(dto => dto.CheckAuthorised.HasValue && dto.CheckAuthorised.Value, () => {
            RuleFor(dto => dto.CheckAuthorised).Must(x => x.GetValueOrDefault());
            RuleFor(dto => dto.AuthorisedNote).NotEmpty().WithMessage("Authorized note must not empty.");
            RuleFor(dto => dto.AuthorisedDate).NotEmpty().WithMessage("Authorised date must not empty.");
            RuleFor(dto => dto.AuthorisedUserName).NotEmpty().WithMessage("Authorised user must not empty.");
            RuleFor(dto => caseStatus).Equal(SettlementRunStatus.Final).WithMessage("Only final cases can be authorized");
        });
    }

    /// <summary>
    /// These are general field checks with no status context. The int.MaxValue upper bounds can
    /// never fail, so in effect only the non-negative lower bounds are enforced.
    /// </summary>
    public CaseUpdateDtoValidator()
    {
        RuleFor(x => x.ParticipantId).GreaterThanOrEqualTo(0).LessThanOrEqualTo(int.MaxValue);
        RuleFor(x => x.SettlementCase).GreaterThanOrEqualTo(0).LessThanOrEqualTo(int.MaxValue);
        RuleFor(x => x.ContractYear).GreaterThanOrEqualTo(0).LessThanOrEqualTo(int.MaxValue).When(x => x.ContractYear.HasValue);
        RuleFor(x => x.WeekNo).GreaterThanOrEqualTo(0).LessThanOrEqualTo(int.MaxValue).When(x => x.WeekNo.HasValue);
        // DateTime.UtcNow is read once, when this constructor runs. Start and end dates are
        // therefore compared with the moment the validator was created, not the moment Validate is
        // called.
        RuleFor(x => x.StartDate).GreaterThanOrEqualTo(DateTime.UtcNow).LessThanOrEqualTo(DateTime.MaxValue).When(x => x.StartDate.HasValue);
        RuleFor(x => x.EndDate).GreaterThanOrEqualTo(DateTime.UtcNow).LessThanOrEqualTo(DateTime.MaxValue).When(x => x.EndDate.HasValue);
        // An empty string is rejected, so each text field must be either null or 1 to 255
        // characters long; the two comment rules below work the same way.
        RuleFor(x => x.SettlementStatus).NotEmpty().MaximumLength(255).When(x => x.SettlementStatus != null);
        // The enum is cast to int so the numeric bound applies, which means any non-negative value
        // passes even if it is not a defined member.
        RuleFor(x => (int)x.RunStatusCode).GreaterThanOrEqualTo(0).LessThanOrEqualTo(int.MaxValue).When(x => x.RunStatusCode.HasValue);
        RuleFor(x => x.BillRunNumber).GreaterThanOrEqualTo(0).LessThanOrEqualTo(int.MaxValue).When(x => x.BillRunNumber.HasValue);
        RuleFor(x => x.SystemComment).NotEmpty().MaximumLength(255).When(x => x.SystemComment != null);
        RuleFor(x => x.UserComment).NotEmpty().MaximumLength(255).When(x => x.UserComment != null);
    }
}

/// <summary>
/// OrgCode defaults to an empty string, unlike the other string filters, which default to null.
/// </summary>
public class CaseQueryDto : QueryRequest
{
    public int? Year { get; set; }
    public string OrgCode { get; set; } = string.Empty;
    public string ParticipantCode { get; set; }
    public int? ParticipantId { get; set; }
    public int? SettlementCase { get; set; }
    public string SettlementStatus { get; set; }
    public bool? LatestCase { get; set; }
    public bool? CheckTniDataLoaded { get; set; }
    public bool? CheckLevel1DataLoaded { get; set; }
    public bool? CheckLevel2DataLoaded { get; set; }
    public bool? CheckMeterDataLoaded { get; set; }
    public bool? CheckAuthorised { get; set; }
    public int[] CaseIdList { get; set; }
    public int[] WeekNoList { get; set; }
}

public class CaseQueryRequestValidator : QueryRequestValidator<CaseQueryDto>
{
    public CaseQueryRequestValidator()
    {
    }
}

public class CaseDownLoadQueryValidator : DownloadQueryRequestValidator<CaseQueryDto>
{
    public CaseDownLoadQueryValidator()
    {
    }
}
