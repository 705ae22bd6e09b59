/*
 * Validates CaseUpdateDto with two rule sets, chosen by which constructor runs. The one taking a
 * SettlementRunStatus checks the ids and authorisation, requiring a note, date, user name and a
 * Final status once CheckAuthorised is true. The parameterless one checks the ranges and text
 * lengths of the other fields.
 */
using FluentValidation;

namespace BraroLio.Settlements.FrontEnd.SharedModel;

public class CaseUpdateDtoValidator: AbstractValidator<CaseUpdateDto>
{
    /// <summary>
    /// caseStatus is captured by the rule lambdas, so each instance judges every DTO against the
    /// status it was built with.
    /// </summary>
    public CaseUpdateDtoValidator(SettlementRunStatus caseStatus)
    {
        RuleFor(dto => dto.SettlementCase).GreaterThan(0).WithMessage("Invalid settlement case");
        RuleFor(dto => dto.ParticipantId).GreaterThan(0).WithMessage("Invalid participant");

        // Passes for null or true, so an explicit false fails.
        RuleFor(dto => dto.CheckAuthorised).Must((dto, checkAuthorised) => !dto.CheckAuthorised.HasValue || dto.CheckAuthorised.Value)
           .WithMessage("Authorized must be checked");

        // Fails only for a false CheckAuthorised when caseStatus is Final.
        RuleFor(dto => dto.CheckAuthorised).Must((dto, checkAuthorised) => !dto.CheckAuthorised.HasValue || caseStatus != SettlementRunStatus.Final || dto.CheckAuthorised.Value)
           .WithMessage("Only final Case can be authorized");

        RuleFor(dto => dto.CheckAuthorised).Must(x => x is true ).When(dto => dto.CheckAuthorised.HasValue && dto.CheckAuthorised.Value);
        RuleFor(dto => dto.AuthorisedNote).NotEmpty().WithMessage("Authorized note must not empty.").When(dto => dto.CheckAuthorised.HasValue && dto.CheckAuthorised.Value);
        RuleFor(dto => dto.AuthorisedDate).NotEmpty().WithMessage("Authorised date must not empty.").When(dto => dto.CheckAuthorised.HasValue && dto.CheckAuthorised.Value);
        RuleFor(dto => dto.AuthorisedUserName).NotEmpty().WithMessage("Authorised user must not empty.").When(dto => dto.CheckAuthorised.HasValue && dto.CheckAuthorised.Value);
        // Checks the constructor's caseStatus, not a DTO field, so CheckAuthorised true with any
        // non-Final status fails.
        RuleFor(dto => caseStatus).Equal(SettlementRunStatus.Final).WithMessage("Only final cases can be authorized").When(dto => dto.CheckAuthorised.HasValue && dto.CheckAuthorised.Value);        
    }

    public CaseUpdateDtoValidator()
    {
        RuleFor(x => x.ParticipantId).GreaterThanOrEqualTo(0).LessThanOrEqualTo(int.MaxValue);
        RuleFor(x => x.SettlementCase).GreaterThanOrEqualTo(0).LessThanOrEqualTo(int.MaxValue);
        RuleFor(x => x.ContractYear).GreaterThanOrEqualTo(0).LessThanOrEqualTo(int.MaxValue).When(x => x.ContractYear.HasValue);
        RuleFor(x => x.WeekNo).GreaterThanOrEqualTo(0).LessThanOrEqualTo(int.MaxValue).When(x => x.WeekNo.HasValue);
        // DateTime.UtcNow is read once, when the constructor runs, so the lower bound is the
        // validator's creation time rather than the time of each validation call.
        RuleFor(x => x.StartDate).GreaterThanOrEqualTo(DateTime.UtcNow).LessThanOrEqualTo(DateTime.MaxValue).When(x => x.StartDate.HasValue);
        RuleFor(x => x.EndDate).GreaterThanOrEqualTo(DateTime.UtcNow).LessThanOrEqualTo(DateTime.MaxValue).When(x => x.EndDate.HasValue);
        // A null value skips the rule; otherwise empty or whitespace text, or text over 255
        // characters, fails.
        RuleFor(x => x.SettlementStatus).NotEmpty().MaximumLength(255).When(x => x.SettlementStatus != null);
        RuleFor(x => (int)x.RunStatusCode).GreaterThanOrEqualTo(0).LessThanOrEqualTo(int.MaxValue).When(x => x.RunStatusCode.HasValue);
        RuleFor(x => x.SystemComment).NotEmpty().MaximumLength(255).When(x => x.SystemComment != null);
        RuleFor(x => x.UserComment).NotEmpty().MaximumLength(255).When(x => x.UserComment != null);
    }
}
