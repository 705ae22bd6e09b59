/*
 * Maps one audit row in PP.NominationHistories, recording a single change to a nomination: when it
 * happened, who made it, the action taken, before and after text, and a message.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BraroLio.Portal.Model.Entities.ProgressivePurchasing;

[Table("NominationHistories", Schema = "PP")]
public class NominationHistory
{
    [Key]
    public int Id { get; set; }
    public int NominationId { get; set; }
    public DateTime ChangeAt { get; set; }

    [StringLength(255)]
    public string Action { get; set; } = string.Empty;

    [StringLength(255)]
    public string ChangedBy { get; set; } = string.Empty;

    /// <summary>
    /// Original, Current and Message start as empty strings, not null, so an unset value stays as
    /// empty text.
    /// </summary>
    public string Original { get; set; } = string.Empty;
    public string Current { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;
}
