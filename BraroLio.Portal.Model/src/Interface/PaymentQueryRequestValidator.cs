using FluentValidation;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// A validator to ensure sorting by sensible properties.
    /// </summary>
    public class PaymentQueryRequestValidator : QueryRequestValidator<PaymentQueryDto>
    {
        /// <summary>
        /// Adds no rules of its own, so only the checks from QueryRequestValidator run on a payment
        /// query.
        /// </summary>
        public PaymentQueryRequestValidator()
        {
        }
    }
}
