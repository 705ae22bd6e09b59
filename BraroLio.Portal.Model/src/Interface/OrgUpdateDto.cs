using FluentValidation;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// The fields of a new org (OrgDataDto without its id).
    /// </summary>
    public  class OrgUpdateDto
    {
        /// <summary>
        /// Organisation code, unique among the orgs.
        /// </summary>
        public string OrgCode { get; set; } = string.Empty;

        public string OrgName { get; set; } = string.Empty;
    }

    /// <summary>
    /// Both the code and the name are required.
    /// </summary>
    public  class OrgUpdateDtoValidator : AbstractValidator<OrgUpdateDto>
    {
        public OrgUpdateDtoValidator()
        {
            RuleFor(x => x.OrgCode).NotEmpty();
            RuleFor(x => x.OrgName).NotEmpty();
        }
    }


}
