using FluentValidation;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;
/// <summary>
/// A validator that ensures an instance of <see cref="CustomerQueryDto"/> is valid.
/// </summary>
public class CustomerQueryRequestValidator : QueryRequestValidator<CustomerQueryDto>
{
}
