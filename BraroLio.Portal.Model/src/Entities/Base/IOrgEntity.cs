/*
 * Marks entities that carry an integer organisation key, OrgId, which callers set and read.
 */
namespace BraroLio.Portal.Model.Entities.Base;

public interface IOrgEntity
{
    int OrgId { get; set; }
}
