/*
 * Holds a statement's number, its numeric id and its issue date.
 */
namespace BraroLio.Portal.Model.Models.ExternalOrgs;

public class ExternalStatementSummaryDto
{
  public string StatementNumber { get; set; } = string.Empty;
  public int Id { get; set; }
  public DateTime IssueDate { get; set; }
}
