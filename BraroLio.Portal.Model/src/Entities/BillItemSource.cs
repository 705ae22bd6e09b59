/*
 * Bill item origins, with fixed values from Other (0) to OtherCredits (8).
 */
namespace BraroLio.Portal.Model.Entities;

public enum BillItemSource
{
    Other = 0,
    Retail = 1,
    Network = 2,
    Metering = 3,
    Environmental = 4,
    Government = 5,
    Market = 6,
    Generation = 7,
    OtherCredits = 8,
}
