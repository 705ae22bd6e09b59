/*
 * Maps the State entity to and from its API shapes. An explicit cast builds a detail DTO,
 * StateItemDto.Select projects a queryable of entities into list rows, and StateUpdateDto patches
 * an existing entity, with its validator checking the supplied fields. The query DTO adds
 * description, geo, id-list and code-range filters to QueryRequest.
 */
using FluentValidation;
using BraroLio.Portal.Model;
using BraroLio.Settlements.Model.Entities;

namespace BraroLio.Settlements.Model.Interfaces.Services;

public class StateDataDto
{
    /// <summary>
    /// Explicit, so callers must write a cast. It copies all four fields from the entity.
    /// </summary>
    public static explicit operator StateDataDto(Entities.State v)
    {
        return new StateDataDto { StateId = v.StateId, Code = v.Code, Description = v.Description, Geo = v.Geo };
    }

    public int StateId { get; set; }
    public int Code { get; set; }
    public string Description { get; set; } = string.Empty;
    public string Geo { get; set; } = string.Empty;
}

public class StateItemDto
{
    public int StateId { get; set; }
    public int Code { get; set; }
    public string Description { get; set; } = string.Empty;
    public string Geo { get; set; } = string.Empty;

    public static IQueryable<StateItemDto> Select(IQueryable<State> source)
    {
        // Stays a queryable projection, so the mapping composes with later query operators instead
        // of loading entities first.
        return source.Select(v => new StateItemDto
        {
            StateId = v.StateId, Code = v.Code, Description = v.Description, Geo = v.Geo
        });
    }
}

public class StateUpdateDto
{
    public int? Code { get; set; }
    public string? Description { get; set; }
    public string? Geo { get; set; }

    /// <summary>
    /// Partial update: a null field leaves the entity value unchanged, so this cannot set
    /// Description or Geo to null.
    /// </summary>
    public void ApplyTo(State entity)
    {
        if (Code.HasValue) entity.Code = Code.Value;
        if (Description != null) entity.Description = Description;
        if (Geo != null) entity.Geo = Geo;
    }
}

public class StateUpdateDtoValidator : AbstractValidator<StateUpdateDto>
{
    public StateUpdateDtoValidator()
    {
        // Code must be 0 or more when given: -1 fails, 0 passes, and null skips the rule.
        RuleFor(x => x.Code).GreaterThanOrEqualTo(0).LessThanOrEqualTo(int.MaxValue).When(x => x.Code.HasValue);

        // An empty string is rejected rather than treated as no change. Only null leaves the field
        // alone.
        RuleFor(x => x.Description).NotEmpty().MaximumLength(255).When(x => x.Description != null);

        RuleFor(x => x.Geo).NotEmpty().MaximumLength(255).When(x => x.Geo != null);
    }
}

public class StateQueryDto : QueryRequest
{
    public string? Description { get; set; }
    public string? Geo { get; set; }
    public int[]? StateIdList { get; set; }
    public int? FromCode { get; set; }
    public int? ToCode { get; set; }
}

/// <summary>
/// Adds no rules of its own, so only the checks in the base class apply.
/// </summary>
public class StateQueryRequestValidator : QueryRequestValidator<StateQueryDto>
{
    public StateQueryRequestValidator()
    {
    }
}

public class StateDownLoadQueryValidator : DownloadQueryRequestValidator<StateQueryDto>
{
    public StateDownLoadQueryValidator()
    {
    }
}
