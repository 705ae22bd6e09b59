/*
 * Replication actions, with None (0) as the default until an action is set.
 */
namespace BraroLio.Portal.Model.Enums;
public enum ReplicationActivityActions
{
    None = default,
    Insert,
    Update,
    Delete,
    MissingRefCheck,
}
