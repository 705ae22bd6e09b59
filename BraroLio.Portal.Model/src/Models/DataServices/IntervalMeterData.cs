namespace BraroLio.Portal.Model.Models.DataServices;

/// <summary>
/// A row of the "IntervalMeterData" data provider: the data views name the provider and its read
/// time column by this type.
/// </summary>
public class IntervalMeterData
{
    public DateTime ReadDateTime { get; set; }
}
