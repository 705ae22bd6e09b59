/*
 * Resource DTO types: an update validator for ResourceName, a query DTO with resource filters, and
 * query and download validators that add nothing to their generic base classes.
 */
using FluentValidation;

namespace BraroLio.Portal.Model.Interface;

public class ResourceUpdateDtoValidator : AbstractValidator<ResourceUpdateDto>
{
    public ResourceUpdateDtoValidator()
    {
        // The rule applies only when ResourceName is non-null, so a missing name passes. A
        // supplied name must be non-empty, at most 255 characters and match the configured
        // pattern.
        RuleFor(x=>x.ResourceName)
            .NotEmpty()
            .MaximumLength(255)
            .Matches(Constants.Options.ResourceNameValidation)
            .When(x=>x.ResourceName !=null);
        RuleFor(x=>x.ResourceName)
            .NotEmpty()
            .MaximumLength(255)
            .Matches(Constants.Options.ResourceNameValidation)
            .When(x=>x.ResourceName !=null);

    }
}

public class ResourceQueryDto : QueryRequest
{
    public string ResourceName { get; set; }
    /// <summary>
    /// Defaults to an empty string, while ResourceName and ResourceIdList have no initializer and
    /// start as null.
    /// </summary>
    public string ParentResourceName { get; set; } = string.Empty;
    public int? ParentResourceId { get; set; }
    public int[] ResourceIdList { get; set; }
}

public class ResourceQueryRequestValidator : QueryRequestValidator<ResourceQueryDto>
{
    /// <summary>
    /// The body is empty, so validation comes only from the base QueryRequestValidator constructor.
    /// </summary>
    public ResourceQueryRequestValidator() : base ()
    {
        
    }
}

public class ResourceDownLoadQueryValidator : DownloadQueryRequestValidator<ResourceQueryDto>
{
    public ResourceDownLoadQueryValidator()
    {
    }
}
