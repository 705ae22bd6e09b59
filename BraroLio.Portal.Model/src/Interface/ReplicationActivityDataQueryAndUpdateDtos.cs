/*
 * Describes the filters for querying replication activity and attaches FluentValidation validators
 * for normal and download queries. The update DTO has no members. Its validator and both query
 * validators have empty constructors, so every check they run comes from their base classes.
 */
using System.Linq.Expressions;
using FluentValidation;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

// Simple DTO for querying replication activity data
public class ReplicationActivityDataQueryDto : QueryRequest
{
    public string Org { get; set; } = string.Empty;
    /// <summary>
    /// These enum and id filters are nullable, so null stays distinct from any real value. The
    /// string filters below start as empty strings rather than null.
    /// </summary>
    public ReplicationActivityStatuses? Status { get; set; }
    public ReplicationNodeTypes? NodeType { get; set; }
    public int? ParentJobNodeId { get; set; }
    public ReplicationNodeTypes? ParentNodeType { get; set; }
    public ReplicationEntityTypes? ParentEntityType { get; set; }
    public string RemoteTableName { get; set; } = string.Empty;
    public string RemoteKey { get; set; } = string.Empty;
    public string ErrorMessage { get; set; } = string.Empty;
    public string ParentEntityName { get; set; } = string.Empty;


}

// Simple DTO for updating replication activity data
public class ReplicationActivityDataUpdateDto
{
}

// Create a FluentValidation validator for ReplicationActivityDataUpdateDto
public class ReplicationActivityDataUpdateDtoValidator : AbstractValidator<ReplicationActivityDataUpdateDto>
{
    public ReplicationActivityDataUpdateDtoValidator()
    {
    }
}

public class ReplicationActivityDataQueryRequestValidator : QueryRequestValidator<ReplicationActivityDataQueryDto>
{
    public ReplicationActivityDataQueryRequestValidator()
    {


    }
}

/// <summary>
/// Uses the same query DTO as the validator above, but through the download base validator.
/// </summary>
public class ReplicationActivityDataDownLoadQueryValidator : DownloadQueryRequestValidator<ReplicationActivityDataQueryDto>
{
    public ReplicationActivityDataDownLoadQueryValidator()
    {


    }
}
