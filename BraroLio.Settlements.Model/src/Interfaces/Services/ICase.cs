/*
 * Editable settlement case entity; an instance can be looked up by case number with either a
 * participant id or code.
 */
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public interface ICase : IEntity<ICaseInstance,
        CaseDataDto,
        CaseUpdateDto,
        CaseQueryDto,
        CaseItemDto>
    {
        ICaseInstance this[int settlementCase, int participantId] { get; }
        ICaseInstance this[int settlementCase, string participantCode] { get; }
    }
}
