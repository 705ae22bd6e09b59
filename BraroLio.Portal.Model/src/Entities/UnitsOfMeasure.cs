/*
 * Defines a unit by its code, with an optional base unit and a conversion factor. BaseUnit links
 * to another unit row, and InverseBaseUnitNavigation lists the units built on this one.
 */
using System.Collections.Generic;

namespace BraroLio.Portal.Model.Entities;

public partial class UnitsOfMeasure
{
    public string UnitOfMeasureCode { get; set; } = null!;

    public string? BaseUnit { get; set; }

    public decimal ConversionFactor { get; set; }

    public virtual UnitsOfMeasure? BaseUnitNavigation { get; set; }

    public virtual List<UnitsOfMeasure> InverseBaseUnitNavigation { get; set; } = new List<UnitsOfMeasure>();
}
