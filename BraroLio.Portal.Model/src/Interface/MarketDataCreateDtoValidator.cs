/*
 * Defines a FluentValidation validator whose constructor adds no rules.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface;

public class MarketDataCreateDtoValidator : AbstractValidator<MarketDataCreateDto>
{
    public MarketDataCreateDtoValidator()
    {
    }
}
