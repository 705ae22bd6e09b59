/*
 * Lookup row for a unit of measure, with its rate held as text rather than a number.
 */
namespace BraroLio.Taldaza.SharedModel.Models;

public class BaseUnitOfMeasure
{
    public int Id { get; set; }
    public string? UoM { get; set; }
    public string? Rate { get; set; }
    public string? Description { get; set; }
}
