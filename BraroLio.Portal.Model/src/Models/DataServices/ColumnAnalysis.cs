/*
 * Holds profiling results for one column: null, non-null and distinct counts, type flags, value
 * ranges and longest string length.
 */
using System;

namespace BraroLio.Portal.Model.Models.DataServices
{
    /// <summary>
    /// Each positional parameter is redeclared as a get/set property seeded from it, so every value
    /// stays changeable after construction.
    /// </summary>
    public record ColumnAnalysis(int NonNullCount,int NullCount,int UniqueCount,bool IsNumeric, bool IsDateTime, bool IsInt, decimal? MinNumber, decimal? MaxNumber, DateTime? MinDate, DateTime? MaxDate, int MaxStringLength)
    {
        public int NonNullCount { get; set; } = NonNullCount;
        public int NullCount { get; set; } = NullCount;
        public int UniqueCount { get; set; } = UniqueCount;
        public bool IsNumeric { get; set; } = IsNumeric;
        public bool IsDateTime { get; set; } = IsDateTime;
        public bool IsInt { get; set; } = IsInt;
        public decimal? MinNumber { get; set; } = MinNumber;
        public decimal? MaxNumber { get; set; } = MaxNumber;
        public DateTime? MinDate { get; set; } = MinDate;
        public DateTime? MaxDate { get; set; } = MaxDate;
        public int MaxStringLength { get; set; } = MaxStringLength;

        public bool HasNulls => NullCount > 0;
        public bool HasNonNulls => NonNullCount > 0;

        /// <summary>
        /// True only when every non-null value is distinct and at least one exists: 5 non-null with
        /// 5 unique gives true, 5 with 4 gives false, and 0 with 0 gives false.
        /// </summary>
        public bool HasUniqueValues => this.UniqueCount==this.NonNullCount && this.UniqueCount > 0;    
    }
}
