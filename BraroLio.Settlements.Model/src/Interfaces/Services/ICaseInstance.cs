using BraroLio.Portal.Model.Interface;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    /// <summary>
    /// One settlement case, as returned by the ICase lookups.
    /// </summary>
    public interface ICaseInstance
        :IEntityInstance<
            CaseDataDto,
            CaseUpdateDto>
    {
    }
}
