using FluentValidation;
using Microsoft.Extensions.Logging;
using System.Diagnostics.CodeAnalysis;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;
/// <summary>
/// Defines a request contract to update an existing <see cref="Customer"/>.
/// </summary>
public class CustomerUpdateDto
{
}

/// <summary>
/// A validator that validates an instance of <see cref="CustomerUpdateDto"/>.
/// </summary>
/// <seealso cref="AbstractValidator{CustomerUpdateDto}" />
public class CustomerUpdateDtoValidator : AbstractValidator<CustomerUpdateDto>
{
}
