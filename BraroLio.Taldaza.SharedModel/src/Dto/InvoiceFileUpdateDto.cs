/*
 * Declares an update payload with no properties and a FluentValidation validator with no rules, so
 * every instance passes validation.
 */
using System.Linq.Expressions;
using FluentValidation;

namespace BraroLio.Taldaza.SharedModel.Dto
{ 
    public class InvoiceFileUpdateDto
    {
    }

    public class InvoiceFileUpdateDtoValidator : AbstractValidator<InvoiceFileUpdateDto>
    {
        public InvoiceFileUpdateDtoValidator()
        {
        }
    }
}
