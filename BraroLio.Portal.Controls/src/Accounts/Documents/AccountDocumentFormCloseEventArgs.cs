/*
 * Event data reporting whether the account document form closed successfully.
 */
namespace BraroLio.Portal.Controls.Accounts.Documents;

public record AccountDocumentFormCloseEventArgs(bool Success)
{
}
