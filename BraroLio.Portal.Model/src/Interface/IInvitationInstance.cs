using System.Threading.Tasks;

namespace BraroLio.Portal.Model.Interface
{
    /// <summary>
    /// Invitation modes the modes are as below:
    /// 0 = pending
    /// 1 = accepted
    /// 2 = rejected
    /// 3 = expired
    /// 4 = revoked
    /// </summary>
    public enum InvitationStatus
    {
        /// <summary>
        /// The stored numbers are listed in the summary above; keep the two in step if a status is
        /// added.
        /// </summary>
        Pending = 0,
        Accepted = 1,
        Rejected = 2,
        Expired = 3,
        Revoked = 4
    }

    /// <summary>
    /// Invitations are updated with the create DTO, since no separate update DTO is declared.
    /// </summary>
    public interface IInvitationInstance : IEntityInstance<InvitationDataDto, InvitationCreateDto>
    {
        /// <summary>
        /// Sends the same invitation again.
        /// </summary>
        Task ResendInvitationAsync();

        Task CancelInvitationAsync();
    }
}
