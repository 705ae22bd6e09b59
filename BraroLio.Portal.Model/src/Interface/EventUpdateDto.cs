using FluentValidation;
using Microsoft.Extensions.Logging;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;
/// <summary>
/// Defines a request contract to update an existing <see cref="Event"/>.
/// </summary>
public class EventUpdateDto
{
}

/// <summary>
/// A validator that validates an instance of <see cref="EventUpdateDto"/>.
/// </summary>
/// <seealso cref="AbstractValidator{EventUpdateDto}" />
public class EventUpdateDtoValidator : AbstractValidator<EventUpdateDto>
{
}
