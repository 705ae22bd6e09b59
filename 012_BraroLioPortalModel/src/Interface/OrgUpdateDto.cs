using FluentValidation;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// Has no members, so an org update carries no changes.
    /// </summary>
    public  class OrgUpdateDto
    {
        
    }

    /// <summary>
    /// Has no rules, so every OrgUpdateDto passes validation.
    /// </summary>
    public  class OrgUpdateDtoValidator : AbstractValidator<OrgUpdateDto>
    {
        public OrgUpdateDtoValidator()
        {
        }
    }


}
