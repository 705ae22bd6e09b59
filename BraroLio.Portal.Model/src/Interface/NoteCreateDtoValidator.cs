/*
 * Rejects a note to be created unless its entity reference, entity type, title and HTML content
 * are all present and non-empty, with the FluentValidation rules set up once in the constructor.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface
{
    public class NoteCreateDtoValidator : AbstractValidator<NoteCreateDto>
    {
        public NoteCreateDtoValidator()
        {
            // NotEmpty also fails on null, so a null value breaks both rules of its pair and
            // reports both the null and the empty message.
            RuleFor(x => x.EntityRef).NotNull().WithMessage("EntityRef can not be null");
            RuleFor(x => x.EntityRef).NotEmpty().WithMessage("EntityRef can not be empty");
            RuleFor(x => x.EntityType).NotNull().WithMessage("EntityType can not be null");
            RuleFor(x => x.EntityType).NotEmpty().WithMessage("EntityType can not be empty");
            RuleFor(x => x.Title).NotNull().WithMessage("Title can not be null");
            RuleFor(x => x.Title).NotEmpty().WithMessage("Title can not be empty");
            RuleFor(x => x.HtmlContent).NotNull().WithMessage("HtmlContent can not be null");
            RuleFor(x => x.HtmlContent).NotEmpty().WithMessage("HtmlContent can not be empty");
        }
    }
}
