/*
 * Pairs a membership id and a selection flag with one member's user data, which starts as an empty
 * UserViewModel rather than null.
 */
using BraroLio.Portal.Client.ViewModel.User;

namespace BraroLio.Portal.Client.ViewModel.Membership;

public class MembershipViewModel
{
    public int MembershipId { get; set; }
    public bool IsSelected { get; set; }
    public UserViewModel Members { get; set; } = new UserViewModel();
}
