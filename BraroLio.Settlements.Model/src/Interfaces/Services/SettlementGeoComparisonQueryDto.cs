/*
 * Carries the filters for a geographic comparison and validates their ranges. The validator checks
 * that each from value is not above its to value, for both years and weeks. It also checks that
 * the four range fields are either all set or all empty. LatestCase and SettlementCase have no
 * rules.
 */
using FluentValidation;
using BraroLio.Portal.Model;

namespace BraroLio.Settlements.Model.Interfaces.Services;

public class SettlementGeoComparisonQueryDto : QueryRequest
{
    public int? YearFrom { get; set; }
    public int? YearTo { get; set; }
    public bool? LatestCase { get; set; }
    public int? WeekFrom { get; set; }
    public int? WeekTo { get; set; }
    public int? SettlementCase { get; set; }
    /// <summary>
    /// The four level flags default to true when a request does not set them.
    /// </summary>
    public bool IncludeAreaComparison { get; set; } = true;
    public bool IncludeTniComparison { get; set; } = true;
    public bool IncludeMeterDataAgentComparison { get; set; } = true;
    public bool IncludeMeterTypeComparison { get; set; } = true;
}

public class SettlementRegionComparisonQueryDtoValidator : AbstractValidator<SettlementGeoComparisonQueryDto>
{
    public SettlementRegionComparisonQueryDtoValidator()
    {
        // Validate YearFrom <= YearTo
        RuleFor(query => query.YearFrom)
            .Must((query, fromValue) => ValidateFromToPair(query, fromValue))
            .WithMessage("'From' year cannot be greater than 'To' year.");
        RuleFor(query => query.YearTo)
            .Must((query, fromValue) => ValidateFromToPair(query, fromValue))
            .WithMessage("'From' year cannot be greater than 'To' year.");

        // Validate WeekFrom <= WeekTo
        RuleFor(query => query.WeekFrom)
            .Must((query, fromValue) => ValidateFromToPair(query, fromValue))
            .WithMessage("'From' week cannot be greater than 'To' week.");
        RuleFor(query => query.WeekTo)
            .Must((query, fromValue) => ValidateFromToPair(query, fromValue))
            .WithMessage("'From' week cannot be greater than 'To' week.");

        // Validate that if one of these fields has a value, all other fields must also have a value
        RuleFor(query => query)
            .Must(ValidateNotNullPair)
            .WithMessage("If any of the properties are not null, all properties must contain a value.");
    }

    /// <summary>
    /// Finds the partner by value rather than by property. A value equal to YearFrom is checked
    /// against YearTo; otherwise, one equal to WeekFrom is checked against WeekTo. With YearFrom
    /// 2024 and YearTo 2023, the YearFrom rule gets 2024, finds 2023 and fails. A value matching
    /// neither, or one with no partner set, passes.
    /// </summary>
    private bool ValidateFromToPair(SettlementGeoComparisonQueryDto query, int? fromValue)
    {
        if (fromValue.HasValue)
        {
            int? toValue = null;
            if (fromValue == query.YearFrom)
            {
                toValue = query.YearTo;
            }
            else if(fromValue == query.WeekFrom)
            {
                toValue = query.WeekTo;
            }

            return !toValue.HasValue || toValue.Value >= fromValue.Value;
        }
        return true;
    }

    private bool ValidateNotNullPair(SettlementGeoComparisonQueryDto query)
    {
        // If one is null, all must be null
        if(query.YearFrom.HasValue || query.YearTo.HasValue || query.WeekFrom.HasValue || query.WeekTo.HasValue)
        {
            if(query.YearFrom.HasValue)
            {
                if (query.YearTo.HasValue)
                {
                    if (query.WeekFrom.HasValue)
                    {
                        return query.WeekTo.HasValue;
                    }
                }
            }

            // Reached when some range fields are set but not all four. YearFrom 2024 alone fails,
            // as does setting every field but WeekTo.
            return false;
        }
        // A query with no range fields at all passes.
        return true;
    }
}
