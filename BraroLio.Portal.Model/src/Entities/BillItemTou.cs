/*
 * Bill item time-of-use band; NonTou (0) marks items without one.
 */
namespace BraroLio.Portal.Model.Entities;

public enum BillItemTou
{
    NonTou = 0,
    Peak = 1,
    Shoulder = 2,
    OffPeak = 3
}
