/*
 * Asks for a user's active flag to be set to IsActive.
 */
namespace BraroLio.Portal.Model.Models.Users;

public class UpdateActiveStatusCommand
{
    public bool IsActive { get; set; }
    public int UserId { get; set; }
}
