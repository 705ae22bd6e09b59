/*
 * Stores one transaction with ids, recipient, type, CSV and XML payloads, an event code and its
 * explanation, plus extra string properties.
 */
namespace BraroLio.Portal.Model.Models.ExternalOrgs;

public class TransactionRecord
{
    public Guid Id { get; set; }
    public string TransactionId { get; set; } = string.Empty;
    public string To { get; set; } = string.Empty;
    public string Type { get; set; } = string.Empty;
    public string CSV { get; set; } = string.Empty;
    public string Xml { get; set; } = string.Empty;
    public int EventCode { get; set; }
    public string EventExplanation { get; set; } = string.Empty;
    /// <summary>
    /// The Properties reference is init-only and starts empty, but entries can still be added
    /// later.
    /// </summary>
    public Dictionary<string, string> Properties { get; init; } = new();
}
