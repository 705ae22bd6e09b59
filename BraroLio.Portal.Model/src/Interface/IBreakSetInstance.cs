/*
 * Handle for one break set, exposing the product service through Products.
 */
namespace BraroLio.Portal.Model.Interface;
public interface IBreakSetInstance : IEntityInstance<BreakSetDataDto, BreakSetUpdateDto>
{
    IProduct Products { get; }
}
