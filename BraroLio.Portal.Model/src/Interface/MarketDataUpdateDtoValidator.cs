/*
 * Defines a FluentValidation validator whose constructor adds no rules.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface;

public class MarketDataUpdateDtoValidator : AbstractValidator<MarketDataUpdateDto>
{   
    public MarketDataUpdateDtoValidator()
    {
    }
}
