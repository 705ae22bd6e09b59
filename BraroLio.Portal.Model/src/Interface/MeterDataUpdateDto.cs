/*
 * Declares an empty update DTO and a validator whose constructor adds no rules.
 */
using FluentValidation;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

public class MeterDataUpdateDto
{
}

public class MeterDataUpdateDtoValidator : AbstractValidator<MeterDataUpdateDto>
{
    public MeterDataUpdateDtoValidator()
    {
    }
}
