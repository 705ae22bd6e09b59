/*
 * Read-only settlement comparisons, reached by participant and case, narrowed further to one site,
 * or by a geographic comparison type and reference.
 */
using BraroLio.Portal.Model.Interface;
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public interface ISettlementComparison : ISettlementReadOnlyEntity<ISettlementComparisonInstance,
        SettlementComparisonDataDto,
        SettlementComparisonQueryDto,
        SettlementComparisonItemDto>
    {
        ISettlementComparisonInstance this[string participantCode, int settlementCase] { get; }
        ISettlementComparisonInstance this[string participantCode, int settlementCase, string site] { get; }
        ISettlementComparisonInstance this[string participantCode, GeoComparisonType geo, string reference] { get; }
    }

    public interface ISettlementComparisonInstance : ISettlementReadOnlyInstance<SettlementComparisonDataDto>
    {
        /// <summary>
        /// Overload that takes a geographic comparison query, beside the parameterless DataAsync
        /// inherited from the base instance.
        /// </summary>
        Task<SettlementComparisonDataDto> DataAsync(SettlementGeoComparisonQueryDto query);
    }
}
