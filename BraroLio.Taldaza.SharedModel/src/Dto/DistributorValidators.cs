/*
 * Defines FluentValidation rules for creating, updating and querying distributors. Create requires
 * a code, a name and a jurisdiction, and checks description and Abn only when they are supplied.
 * Update requires a positive id and checks only the fields that are present, matching ApplyTo,
 * which skips nulls. The query validators add nothing to their base rules.
 */
using FluentValidation;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Portal.Model;

namespace BraroLio.Taldaza.SharedModel.Dto
{
    public class DistributorCreateDtoValidator : AbstractValidator<DistributorCreateDto>
    {
        public DistributorCreateDtoValidator()
        {
            RuleFor(x => x.DistributorCode).NotEmpty().MaximumLength(10);
            RuleFor(x => x.Name).NotEmpty().MaximumLength(255);
            RuleFor(x => x.JurisdictionId).NotNull().WithMessage("Jurisdiction is mandatory");
            // On create the description may be up to 300 characters; the update rule caps it at
            // 255.
            RuleFor(x => x.Description).NotEmpty().MaximumLength(300).When(x => x.Description != null);
            RuleFor(x => x.Abn).NotEmpty().MaximumLength(14).When(x => x.Abn != null);
        }
    }

    public class DistributorUpdateDtoValidator : AbstractValidator<DistributorUpdateDto>
    {
        public DistributorUpdateDtoValidator()
        {
            RuleFor(x => x.DistributorId).GreaterThan(0).WithMessage("Invalid Distributor Id");
            // A field left null is skipped, but one sent as an empty string fails NotEmpty. A
            // client can leave a field out, but it cannot blank it.
            RuleFor(x => x.DistributorCode).NotEmpty().MaximumLength(10).When(x => x.DistributorCode != null);
            RuleFor(x => x.Description).NotEmpty().MaximumLength(255).When(x => x.Description != null);
            RuleFor(x => x.Name).NotEmpty().MaximumLength(255).When(x => x.Name != null);
            RuleFor(x => x.Abn).NotEmpty().MaximumLength(14).When(x => x.Abn != null);
        }
    }

    public class DistributorQueryDto : QueryRequest
    {
        public string? DistributorCode { get; set; }
        public string? Description { get; set; }
        public eTaldazaJurisdictionCode? JurisdictionId { get; set; }
        public int[]? DistributorIdList { get; set; }
    }
    public class DistributorQueryRequestValidator : QueryRequestValidator<DistributorQueryDto>
    {
    }

    public class DistributorDownLoadQueryValidator : DownloadQueryRequestValidator<DistributorQueryDto>
    {
    }
}
