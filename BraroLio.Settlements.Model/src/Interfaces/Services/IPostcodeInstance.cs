/*
 * Editable postcode instance that also carries a settable postcode alias.
 */
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public interface IPostcodeInstance
        :IEntityInstance<
            PostcodeDataDto,
            PostcodeUpdateDto>
    {
        IPostcodeAlias PostcodeAlias { get; set; }
    }
}
