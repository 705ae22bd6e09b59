/*
 * Time-of-use instance whose only added member is its product collection.
 */
namespace BraroLio.Portal.Model.Interface;

public interface ITimeOfUseInstance: IEntityInstance<TimeOfUseDataDto, TimeOfUseUpdateDto>
{
    public IProduct Products { get; }
}
