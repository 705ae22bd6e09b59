/*
 * Declares an invoice update DTO with no properties and a validator that defines no rules.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface
{
    public class InvoiceUpdateDto
    {
    }
    public class InvoiceUpdateDtoValidator : AbstractValidator<InvoiceUpdateDto>
    {
        public InvoiceUpdateDtoValidator()
        {
        }
    }
   
}
