using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;
/// <summary>
/// Defines criteria to use to filter the records returned by a query request to
/// the <see cref="IAlsalioClient.Entity{TInstance, TData, TQuery, TCreate, TListItem}.ListAsync(TQuery, CancellationToken)"/> method.
/// </summary>
/// <seealso cref="IAlsalioClient" />
public class EventQueryDto : QueryRequest
{
    /// <summary>
    /// Filters are optional; FromDate and ToDate are carried as strings, not parsed dates.
    /// </summary>
    public string? UserIdentifier { get; set; }
    public string? OrgCode { get; set; }
    public string? FromDate { get; set; }
    public string? ToDate { get; set; }
    public string? Level { get; set; }
}
