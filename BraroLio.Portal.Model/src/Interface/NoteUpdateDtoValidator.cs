/*
 * Checks a partial note update: any of its four fields may be null, but a field that is sent must
 * not be empty.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface
{
    public class NoteUpdateDtoValidator : AbstractValidator<NoteUpdateDto>
    {
        public NoteUpdateDtoValidator()
        {
            // The When guard skips the rule for null, so only a sent but empty value fails.
            RuleFor(x => x.EntityRef).NotEmpty().WithMessage("EntityRef can not be empty").When(x => x.EntityRef != null);
            RuleFor(x => x.EntityType).NotEmpty().WithMessage("EntityType can not be empty").When(x => x.EntityType != null);
            RuleFor(x => x.HtmlContent).NotEmpty().WithMessage("HtmlContent can not be empty").When(x => x.HtmlContent != null);
            RuleFor(x => x.Title).NotEmpty().WithMessage("Title can not be empty").When(x => x.Title != null);
        }
    }
}
