using System.Linq;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// The <see cref="AggregationType"/> indicates the agregation option to use when aggregating 
/// the <see cref="DataColumn"/> from one <see cref="DataFrame"/> to another.
/// </summary>
public enum AggregationType
{
    /// <summary>
    /// This is the default <see cref="AggregationType"/> when creating a data frame.
    /// </summary>
    None = 0,
    /// <summary>
    /// Members after None count up from Sum at 1 to Key at 9.
    /// </summary>
    Sum,
    Average,
    Avg = Average,
    Min,
    Max,
    Maximum = Max,
    Count,
    CheckSum,
    First,
    Last,
    Key,
    Raw,
    Custom,
    RecentValue,
    OldestValue,
    RecentNonNullValue,
    DistinctCount,
}
