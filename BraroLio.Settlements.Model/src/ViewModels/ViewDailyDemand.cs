/*
 * Daily demand row for a contract, giving the interval date, NMI count and kWh at node.
 */
namespace BraroLio.Settlements.Model.ViewModels;

public class ViewDailyDemand
{
    public string? Contract { get; set; }
    public DateTime INTERVAL_DATE { get; set; }
    public int NUMBER_OF_NMIS_IN_VOLUME { get; set; }
    public decimal KWhAtNode { get; set; }
}
