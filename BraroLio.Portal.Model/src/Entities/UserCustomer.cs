/*
 * Join row linking one User to one Customer by their ids, with navigations to both.
 */
namespace BraroLio.Portal.Model.Entities;


[CoreEntity]
public class UserCustomer
{
    public int UserCustomerId
    {
        get; set;
    }

    public int UserId { get; set; }

    public int CustomerId { get; set; }

    public virtual Customer Customer { get; set; } = null!;

    public virtual User User { get; set; } = null!;
}
