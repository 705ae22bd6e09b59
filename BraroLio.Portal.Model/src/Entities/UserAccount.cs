/*
 * Join row linking one User to one Account by their ids, with navigations to both.
 */
namespace BraroLio.Portal.Model.Entities;

public partial class UserAccount
{
    public int UserrAccountId { get; set; }

    public int UserId { get; set; }

    public int AccountId { get; set; }

    public virtual Account Account { get; set; } = null!;

    public virtual User User { get; set; } = null!;
}
