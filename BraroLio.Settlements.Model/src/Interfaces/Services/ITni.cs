/*
 * Editable TNI entity whose instances can also be fetched by participant code, TNI code and a case
 * detail query.
 */
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public interface ITni : IEntity<ITniInstance,
        TniDataDto,
        TniUpdateDto,
        TniQueryDto,
        TniItemDto>
    {
        ITniInstance this[
            string participantCode,
            string TniCode,
            TniCaseDetailQueryDto caseDetailQuery] { get; }
    }
}
