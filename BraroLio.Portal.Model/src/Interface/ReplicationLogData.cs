using System.Linq.Expressions;
using CsvHelper.Configuration.Attributes;
using FluentValidation;
using Microsoft.Extensions.Logging;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

// Simple DTO for returning replication log data
public class ReplicationLogDataDto
{
    public int ReplicationLogId { get; set; }
    public int ReplicationJobNodeId { get; set; }
    public DateTime LogTime { get; set; }
    public LogLevel LogLevel { get; set; }
    public string Message { get; set; } = string.Empty;
    public string Exception { get; set; } = string.Empty;

    // Explicit conversion operator to convert from Entity to a ReplicationLogDataDto.
    public static explicit operator ReplicationLogDataDto(ReplicationLog v)
    {
        // LogTime keeps the stored UTC value here, while the queryable projection below converts
        // it.
        return new ReplicationLogDataDto
        {
            ReplicationLogId = v.ReplicationLogId,
            ReplicationJobNodeId = v.ReplicationJobNodeId,
            LogTime = v.CreatedUtc,
            LogLevel = v.LogLevel,
            Message = v.LogMessage,
            Exception = v.LogException

        };
    }

}

/// <summary>
/// Represents a log data item DTO containing information about the replication log.
/// </summary>
public class ReplicationLogDataItemDto
{
    /// <summary>
    /// Gets or sets the unique identifier of the replication log.
    /// </summary>
    public int ReplicationLogId { get; set; }

    /// <summary>
    /// Gets or sets the unique identifier of the replication job node.
    /// </summary>
    public int ReplicationJobNodeId { get; set; }

    /// <summary>
    /// Gets or sets the log time of the replication log.
    /// </summary>
    public DateTime LogTime { get; set; }

    /// <summary>
    /// Gets or sets the log level of the replication log.
    /// </summary>
    public LogLevel LogLevel { get; set; }

    /// <summary>
    /// Gets or sets the log message of the replication log.
    /// </summary>
    public string Message { get; set; } = string.Empty;

    /// <summary>
    /// Gets or sets the exception details of the replication log.
    /// </summary>
    public string Exception { get; set; } = string.Empty;

    /// <summary>
    /// Static method to create a query expression for querying the database.
    /// </summary>
    public static IQueryable<ReplicationLogDataItemDto> Select(IQueryable<ReplicationLog> source)
    {
        // The queryable projection is translated by Entity Framework, so ConvertUtcToAest must be
        // translatable or run client side.
        return source.Select(v => new ReplicationLogDataItemDto
            {
                ReplicationLogId = v.ReplicationLogId,
                ReplicationJobNodeId = v.ReplicationJobNodeId,
                LogTime = v.CreatedUtc.ConvertUtcToAest(),
                LogLevel = v.LogLevel,
                Message = v.LogMessage,
                Exception = v.LogException,
            }
        );
    }
}

// Simple DTO for querying log data lists
public class LogDataQueryDto : QueryRequest
{

    public int Id { get; set; }
    /// <summary>
    /// Defaults to 0, so a request that omits it starts from the beginning.
    /// </summary>
    public int? LastRequestedId { get; set; } = 0;
    public DateTime LogTime { get; set; }
    public LogLevel LogLevel { get; set; }
    public string Message { get; set; } = string.Empty;

}


// Simple DTO for updating replication log data
public class ReplicationLogDataUpdateDto
{
}

// Create a FluentValidation validator for ReplicationLogDataUpdateDto
public class ReplicationLogDataUpdateDtoValidator : AbstractValidator<ReplicationLogDataUpdateDto>
{
    public ReplicationLogDataUpdateDtoValidator()
    {
    }
}

/// <summary>
/// Log queries use only the inherited query rules.
/// </summary>
public class ReplicationLogDataQueryRequestValidator : QueryRequestValidator<LogDataQueryDto>
{
    public ReplicationLogDataQueryRequestValidator()
    {

    }
}

/// <summary>
/// Log downloads use only the inherited download rules.
/// </summary>
public class ReplicationLogDataDownLoadQueryValidator : DownloadQueryRequestValidator<LogDataQueryDto>
{
    public ReplicationLogDataDownLoadQueryValidator()
    {


    }
}
