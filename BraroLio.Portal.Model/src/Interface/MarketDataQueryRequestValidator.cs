/*
 * Defines a query validator that adds no rules beyond its base class.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface;

public class MarketDataQueryRequestValidator : QueryRequestValidator<MarketDataQueryDto>
{
    public MarketDataQueryRequestValidator()
    {
    }
}
