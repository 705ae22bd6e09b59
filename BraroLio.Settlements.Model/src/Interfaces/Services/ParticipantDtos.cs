/*
 * Checks partial participant updates and defines the participant list filters, which add code,
 * demo-flag and id-list criteria to QueryRequest. The query and download validators add no rules
 * in their own constructors, so only the checks their base classes set up apply.
 */
using FluentValidation;
using BraroLio.Portal.Model;
using BraroLio.Settlements.Model.Entities;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public class ParticipantUpdateDtoValidator : AbstractValidator<ParticipantUpdateDto>
    {
        public ParticipantUpdateDtoValidator()
        {
            // When covers the whole chain, so a null ParticipantCode skips both checks. A non-null
            // value fails if it is empty or whitespace, such as "", or longer than 255 characters.
            RuleFor(x => x.ParticipantCode).NotEmpty().MaximumLength(255).When(x => x.ParticipantCode is not null);

            RuleFor(x => x.OrgCode).NotEmpty().MaximumLength(255).When(x => x.OrgCode is not null);
        }
    }

    public class ParticipantQueryDto : QueryRequest
    {
        public string? ParticipantCode { get; set; }

        public string? OrgCode { get; set; }

        public bool? IsDemo { get; set; }

        public int[]? ParticipantIdList { get; set; }
    }

    public class ParticipantQueryRequestValidator : QueryRequestValidator<ParticipantQueryDto>
    {
        public ParticipantQueryRequestValidator()
        { }
    }

    public class ParticipantDownLoadQueryValidator : DownloadQueryRequestValidator<ParticipantQueryDto>
    {
        public ParticipantDownLoadQueryValidator()
        { }
    }
}
