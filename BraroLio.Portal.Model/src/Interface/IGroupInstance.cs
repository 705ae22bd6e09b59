
/*
 * A group instance exposes its users, grants, memberships and resources as entity collections.
 */
namespace BraroLio.Portal.Model.Interface
{
    public interface IGroupInstance : IEntityInstance<GroupDataDto, GroupUpdateDto>
    {
        IUser Users { get; }
        IGrant Grants { get;  }
        IMembership Memberships{ get; }
        IResource Resources { get; }
    }
}
