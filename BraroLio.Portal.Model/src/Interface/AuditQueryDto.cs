using System.ComponentModel.DataAnnotations;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;
/// <summary>
/// Defines criteria to use to filter the records returned by a query request to
/// the <see cref="IAlsalioClient.Entity{TInstance, TData, TQuery, TCreate, TListItem}.ListAsync(TQuery, CancellationToken)"/> method.
/// </summary>
/// <seealso cref="IAlsalioClient" />
public class AuditQueryDto : QueryRequest
{
    /// <summary>
    /// Each filter is optional; null leaves that criterion unset.
    /// </summary>
    public string? Site { get; set; }
    public string? Account { get; set; }
    public string? User { get; set; }
}
