/*
 * Maps a site row in the market schema: a Guid key, Nmi, audit fields and an optional Address
 * reached through the nullable AddressId foreign key.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
namespace BraroLio.MarketIntegration.Domain;

#nullable disable
[Table("sites", Schema = "market")]
public class Site
{
    [Key]
    public Guid Id { get; set; }
    public string Nmi { get; set; } = string.Empty;
    public string CreatedBy { get; set; } = string.Empty;
    public string LastModifiedBy { get; set; }
    public DateTime? LastModifiedUtc { get; set; }

    public int? AddressId { get; set; }
    [ForeignKey("AddressId")]
    public Address Address { get; set; }
}
