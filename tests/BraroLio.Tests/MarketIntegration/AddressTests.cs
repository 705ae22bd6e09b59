/*
 * Tests Address.CorrectAddress, which fills AddressLine, AddressLine2 and SingleLineAddress from
 * the structured parts. Those parts are capitalised and abbreviated. A lot number stands in for a
 * missing house number. An unstructured line that only repeats the locality is cleared.
 */
using BraroLio.MarketIntegration.Domain;

namespace BraroLio.Tests.MarketIntegration;

public class AddressTests
{
    [Fact]
    public void A_structured_address_is_built_into_unit_level_and_street_lines()
    {
        var address = new Address
        {
            FlatOrUnitNumber = "3", FloorOrLevelType = "L", FloorOrLevelNumber = "03",
            HouseNumber = 12, HouseNumberSuffix = "a", HouseNumber2 = 14,
            StreetName = "main", StreetType = "st", SuburbOrPlaceOrLocality = "Carlton", StateOrTerritory = "VIC", PostCode = "3053"
        };

        address.CorrectAddress();

        // The type "L" becomes "Level", and "03" loses its leading zero. The unit and level take
        // the first line.
        Assert.Equal("Unit 3 Level 3", address.AddressLine);
        // The suffix is upper-cased and joined as the range 12A-14, and "main st" is title-cased.
        Assert.Equal("12A-14 Main St", address.AddressLine2);
    }

    [Fact]
    public void A_lot_without_a_house_number_stands_before_its_street_and_short_lines_merge_into_the_single_line()
    {
        var lot = new Address { LotNumber = "7", StreetName = "high", StreetType = "rd", SuburbOrPlaceOrLocality = "bendigo", StateOrTerritory = "vic", PostCode = "3550" };
        lot.CorrectAddress();
        Assert.Equal("Lot 7 High Rd", lot.AddressLine);
        Assert.Equal("Lot 7 High Rd, Bendigo VIC 3550", lot.SingleLineAddress);

        var unit = new Address { FlatOrUnitNumber = "2", HouseNumber = 5, StreetName = "main", StreetType = "st" };
        unit.CorrectAddress();
        // With no level, the unit shares the street's line, which leaves the second line empty.
        Assert.Equal("Unit 2 5 Main St", unit.AddressLine);
        Assert.Equal("", unit.AddressLine2);
    }

    [Fact]
    public void An_unstructured_line_that_only_repeats_the_locality_is_cleared()
    {
        var address = new Address { AddressLine = "1 Smith St,,", AddressLine2 = "CARLTON", SuburbOrPlaceOrLocality = "Carlton" };
        address.CorrectAddress();
        // The doubled trailing comma is cut to one. "CARLTON" matches the locality whatever the
        // case, so the second line is cleared.
        Assert.Equal("1 Smith St,", address.AddressLine);
        Assert.Equal("", address.AddressLine2);
    }
}
