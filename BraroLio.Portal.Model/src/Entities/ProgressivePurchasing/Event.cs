/*
 * Maps a PP.Events row recording a named event with a UTC time and a message, optionally tied to a
 * contract nomination whose Events collection is the inverse side.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BraroLio.Portal.Model.Entities.ProgressivePurchasing;

[Table("Events", Schema = "PP")]
public partial class Event
{
    [Key]
    public int EventId { get; set; }

    [Column(TypeName = "datetime")]
    public DateTime EventDateTimeUtc { get; set; }

    /// <summary>
    /// Mapped columns limit EventName to 20 characters and EventMessage to 250.
    /// </summary>
    [StringLength(20)]
    public string? EventName { get; set; }

    public int? ContractNominationId { get; set; }

    [StringLength(250)]
    public string? EventMessage { get; set; }

    [ForeignKey("ContractNominationId")]
    [InverseProperty("Events")]
    public virtual ContractNomination? ContractNomination { get; set; }
}
