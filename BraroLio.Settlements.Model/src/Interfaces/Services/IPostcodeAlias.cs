using BraroLio.Portal.Model.Interface;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    /// <summary>
    /// The alias record of one postcode.
    /// </summary>
    public interface IPostcodeAlias
        :IEntityInstance<
            PostcodeAliasDataDto,
            PostcodeAliasUpdateDto>
    {
    }
}
