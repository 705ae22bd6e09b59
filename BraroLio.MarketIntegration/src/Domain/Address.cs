/*
 * Turns the stored parts of an address into display lines. When a street name is set,
 * CorrectAddress composes AddressLine and AddressLine2 from the unit, floor, building, descriptor,
 * house or lot number and street fields; otherwise it only tidies the lines already present. Both
 * paths then blank any line that repeats the suburb, state or postcode, title-case the lines, pull
 * short or empty lines upward, and rebuild SingleLineAddress from the result. LookUps supplies the
 * unit and floor code tables that the composition checks against, and Address itself maps to a
 * finance-schema table keyed by Id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Globalization;
using BraroLio.Common.Extensions;

namespace BraroLio.MarketIntegration.Domain;

#nullable disable
[Table("address", Schema = "finance")]
public class Address
{
    /// <summary>
    /// Set to a fresh Guid whenever an instance is constructed, independent of the database key Id.
    /// </summary>
    public Guid InternalRef { get; set; } = Guid.NewGuid();

    [Key]
    public int Id { get; set; }
    public string SingleLineAddress { get; set; }
    public bool PoBox { get; set; }
    public string AddressLine { get; set; }
    public string AddressLine2 { get; set; }
    public string AddressLine3 { get; set; }
    public string FlatOrUnitType { get; set; }
    public string FlatOrUnitNumber { get; set; }
    public string FloorOrLevelType { get; set; }
    public string FloorOrLevelNumber { get; set; }
    public string BuildingOrPropertyName { get; set; }
    public string BuildingOrPropertyName2 { get; set; }
    public string LocationDescriptor { get; set; }
    public int? HouseNumber { get; set; }
    public string HouseNumberSuffix { get; set; }
    public int? HouseNumber2 { get; set; }
    public string HouseNumberSuffix2 { get; set; }
    public string LotNumber { get; set; }
    public string StreetName { get; set; }
    public string StreetType { get; set; }
    public string StreetSuffix { get; set; }
    public string StreetName2 { get; set; }
    public string StreetType2 { get; set; }
    public string StreetSuffix2 { get; set; }
    public string SuburbOrPlaceOrLocality { get; set; }
    public string StateOrTerritory { get; set; }
    public string PostCode { get; set; }
    public string Country { get; set; }
    public int? DeliveryPointIdentifier { get; set; }
    /// <summary>
    /// Audit defaults: CreatedBy starts empty and CreatedUtc takes the construction time in UTC,
    /// while the last-modified pair has no default.
    /// </summary>
    public string CreatedBy { get; set; } = string.Empty;
    public DateTime CreatedUtc { get; set; } = DateTime.UtcNow;
    public string LastModifiedBy { get; set; }
    public DateTime LastModifiedUtc { get; set; }
    /// <summary>
    /// Chooses the branch in CorrectAddress; only a street name that is not null, empty or
    /// whitespace counts, whatever other parts are set.
    /// </summary>
    public bool Structured => !string.IsNullOrWhiteSpace(StreetName);

    /// <summary>
    /// Works in place and returns nothing; besides the address lines it also rewrites
    /// SuburbOrPlaceOrLocality, StateOrTerritory and SingleLineAddress.
    /// </summary>
    public void CorrectAddress()
    {
        if (Structured)
        {
            // Null parts become empty strings so the comparisons and clears below can run without
            // null checks; the cleanup steps edit these copies.
            var flatOrUnitType = this.FlatOrUnitType ?? "";
            var flatOrUnitNumber = this.FlatOrUnitNumber ?? "";
            var locationDescriptor = this.LocationDescriptor ?? "";
            var buildingOrPropertyName = this.BuildingOrPropertyName ?? "";
            var floorOrLevelNumber = this.FloorOrLevelNumber ?? "";
            var floorOrLevelType = this.FloorOrLevelType ?? "";


            // clean unit number
            if (flatOrUnitType.BeginsWith("lot") && LotNumber.HasValue()) // must process first so we don't loose the real type//
            {
                // A lot given as the unit type is dropped from the unit part because the lot
                // reaches the output through LotNumber on the street line, where it shows when
                // there is no positive house number.
                flatOrUnitType = "";
                flatOrUnitNumber = "";
            }

            // A floor or unit number of "0" counts as none, here and in the next check, so it is
            // never printed.
            if (floorOrLevelNumber == "0")
                floorOrLevelNumber = "";

            if (flatOrUnitNumber == "0")
                flatOrUnitNumber = "";

            // A unit number with no type gets the code U, except when the same text is already the
            // descriptor, floor number or building name, where a prefix would repeat it.
            if (flatOrUnitNumber.HasValue() && !flatOrUnitType.HasValue()
                && flatOrUnitNumber.NotSame(locationDescriptor) && flatOrUnitNumber.NotSame(floorOrLevelNumber)
                && flatOrUnitNumber.NotSame(buildingOrPropertyName))
            {
                flatOrUnitType = "U";
            }

            // remove descriptor that is the same as building name
            if (locationDescriptor.HasValue() && locationDescriptor.Same(buildingOrPropertyName))
                locationDescriptor = "";

            // corect aemo consol errors
            if (locationDescriptor.HasValue() && locationDescriptor.TrimComma().Same(buildingOrPropertyName.TrimComma()))
                locationDescriptor = "";

            // remove corrupt data
            if (floorOrLevelType.BeginsWith("DELET") || floorOrLevelNumber.BeginsWith("DELET"))
            {
                // A floor part starting with DELET clears both type and number, so no stray half
                // of the pair is printed.
                floorOrLevelType = "";
                floorOrLevelNumber = "";
            }

            // remove corrupt data
            if (flatOrUnitNumber.BeginsWith("DELET") || flatOrUnitType.BeginsWith("DELET"))
            {
                // The same rule applies to the unit pair.
                flatOrUnitNumber = "";
                flatOrUnitType = "";
            }

            // correct floor/lot
            if (floorOrLevelNumber.HasValue() && !floorOrLevelType.HasValue() && LookUps.FloorType.ContainsKey(floorOrLevelNumber.ToUpper()))
            {
                // A floor number that is itself a floor code (checked upper-cased against
                // LookUps.FloorType) becomes the type. For example, number "m" with no type ends
                // as type "m" and an empty number, which the lookup branch below then renders.
                floorOrLevelType = floorOrLevelNumber;
                floorOrLevelNumber = "";
            }

            // remove duplcate apt
            if (FloorOrLevelNumber.HasValue() && floorOrLevelNumber.Same(flatOrUnitType) && !FloorOrLevelType.HasValue())
                FloorOrLevelNumber = "";

            // remove duplcate apt
            if (floorOrLevelNumber.HasValue() && floorOrLevelNumber.Same(FloorOrLevelType))
                floorOrLevelNumber = "";

            // remove duplcate name
            if (buildingOrPropertyName.HasValue() && buildingOrPropertyName.Same(flatOrUnitType))
               buildingOrPropertyName = "";

            // remove duplicated unit type
            if (buildingOrPropertyName.HasValue() && LookUps.UnitTypes.Any(x => buildingOrPropertyName.Same(x.Value)))
                buildingOrPropertyName = "";

            // remove duplcate descriptor
            if (locationDescriptor.HasValue() && locationDescriptor.Same(floorOrLevelNumber))
                locationDescriptor = "";

            // Normalises numeric floors, so "03" becomes "3"; values that do not parse, such as
            // "3A", stay as they are.
            if (int.TryParse(floorOrLevelNumber, out var floor))
                floorOrLevelNumber = floor.ToString();

            // add details to address 

            if (locationDescriptor.HasValue() && !locationDescriptor.Same(buildingOrPropertyName))
                this.AddressLine = locationDescriptor;

            // After the descriptor, if any, has been placed at the start of AddressLine, the
            // building name follows it with a space or starts the line itself.
            if (buildingOrPropertyName.HasValue())
                this.AddressLine = this.AddressLine.HasValue()
                    ? $"{this.AddressLine} {buildingOrPropertyName}"
                    : buildingOrPropertyName;

            // The unit comes after descriptor and building as the looked-up unit text, then its
            // number; a unit number whose type stayed empty is left out.
            if (flatOrUnitType.HasValue())
            {
                if (this.AddressLine.HasValue())
                    this.AddressLine += " ";
                this.AddressLine += StringExtensions.LookupUnit(flatOrUnitType);
                if (flatOrUnitNumber.HasValue())
                {
                    this.AddressLine += " ";
                    this.AddressLine += flatOrUnitNumber;
                }
            }

            // The first matching branch picks the floor text: L or FL with a number gives "Level
            // n" or "Floor n", and L or FL without a number falls through to the LookUps.FloorType
            // branch.
            if (floorOrLevelType.Same("L") && floorOrLevelNumber.HasValue())
            {
                if (this.AddressLine.HasValue())
                    this.AddressLine += " ";
                this.AddressLine = this.AddressLine + "Level " + floorOrLevelNumber;
            }
            else if (floorOrLevelType.Same("FL") && floorOrLevelNumber.HasValue())
            {
                if (this.AddressLine.HasValue())
                    this.AddressLine += " ";
                this.AddressLine = this.AddressLine + "Floor " + floorOrLevelNumber;
            }
            else if (LookUps.FloorType.ContainsKey(floorOrLevelType.ToUpper()))
            {
                // Any other known floor code, compared upper-cased, is rendered through
                // LookupFloor and followed by its number when there is one.
                if (this.AddressLine.HasValue())
                    this.AddressLine += " ";
                this.AddressLine += StringExtensions.LookupFloor(floorOrLevelType);
                if (floorOrLevelNumber.HasValue())
                    this.AddressLine = this.AddressLine + " " + floorOrLevelNumber;
            }
            else if (new[] { "G", "G0", "GD &", "GRD", "GROUN", "GROU" }.Contains(floorOrLevelNumber.ToUpper()))
            {
                // Reached only when the type is empty or not a known code, so a ground spelling
                // such as "GRD" in the number prints Ground Floor; a bare "G" with no type was
                // already moved into the type above.
                if (this.AddressLine.HasValue())
                    this.AddressLine += " ";
                this.AddressLine += "Ground Floor";
            }
            else if (floorOrLevelNumber.Same("B"))
            {
                // "B" in the number prints Basement under the same conditions, since a bare "B"
                // with no type was also moved into the type above.
                if (this.AddressLine.HasValue())
                    this.AddressLine += " ";
                this.AddressLine += "Basement";
            }
            else if (floorOrLevelNumber.HasValue() && !FloorOrLevelType.HasValue() && !floorOrLevelNumber.Same(flatOrUnitNumber) && int.TryParse(floorOrLevelNumber, out var floorNumber))
            {
                // A numeric floor number with no stored type that differs from the unit number
                // prints as "Floor n", so "2" gives Floor 2.
                if (this.AddressLine.HasValue())
                    this.AddressLine += " ";
                this.AddressLine = $"{this.AddressLine}Floor {floorNumber}";
            }
            else if (floorOrLevelNumber.HasValue() && floorOrLevelType.HasValue() && !int.TryParse(floorOrLevelNumber, out var _) && !floorOrLevelNumber.Same(flatOrUnitNumber))
            {
                // A non-numeric floor number with a type that matched no earlier branch prints
                // after "Floor ", unless it repeats the unit number.
                if (this.AddressLine.HasValue())
                    this.AddressLine += " ";
                this.AddressLine = this.AddressLine + "Floor " + floorOrLevelNumber;
            }

            // Lot takes the number's place only when there is no positive house number; line 2 is
            // "number[suffix][-number2[suffix2]] street type suffix", e.g. 12A-14 Main St N, or
            // "Lot n street type suffix", e.g. Lot 7 High Rd.
            if (this.LotNumber.HasValue() && HouseNumber.GetValueOrDefault() <= 0)
            {
                this.AddressLine2 = this.AddressLine2 + "Lot " + LotNumber;
            }
            else
            {
                // With neither a lot nor a positive house number, nothing goes before the street
                // name; a null house number fails the > 0 test.
                if (HouseNumber > 0)
                {
                    this.AddressLine2 = $"{AddressLine2}{HouseNumber}{HouseNumberSuffix}";

                    // The second number joins as a range only after a positive first number.
                    if (this.HouseNumber2 > 0)
                        this.AddressLine2 = $"{AddressLine2}-{HouseNumber2}{HouseNumberSuffix2}";

                }
            }

            // The space is added only after a number or lot, so a street with no number starts the
            // line.
            if (this.AddressLine2.HasValue())
                this.AddressLine2 += " ";

            this.AddressLine2 += StreetName;

            if (this.StreetType.HasValue())
                this.AddressLine2 = this.AddressLine2 + " " + StreetType;

            if (this.StreetSuffix.HasValue())
                this.AddressLine2 = this.AddressLine2 + " " + StreetSuffix;

            // The second street, with its own type and suffix, is added only when StreetName2 is
            // present, giving for example "Main St N Smith Rd".
            if (this.StreetName2.HasValue())
            {
                this.AddressLine2 = this.AddressLine2 + " " + StreetName2;

                if (this.StreetType2.HasValue())
                    this.AddressLine2 = this.AddressLine2 + " " + StreetType2;

                if (this.StreetSuffix2.HasValue())
                    this.AddressLine2 = this.AddressLine2 + " " + StreetSuffix2;
            }

            if (!this.AddressLine.HasValue())
            {
                // When nothing built up a first line, the street line moves up so AddressLine is
                // not left empty.
                this.AddressLine = this.AddressLine2;
                this.AddressLine2 = "";
            }

            // clean multiple comma

            this.AddressLine = (this.AddressLine ?? "").Replace(",,", ",");
            // clean bad ending
            while (AddressLine.HasValue() && AddressLine.EndsWith(','))
                this.AddressLine = AddressLine[..^1].Trim();
        }
        else
        {
            // clean multiple comma
            this.AddressLine = (this.AddressLine ?? "").Replace(",,", ",");
            // Without a street name nothing is composed; the existing lines only have ",,"
            // collapsed to "," and nulls turned into empty strings.
            this.AddressLine2 = (this.AddressLine2 ?? "").Replace(",,", ",");
            this.AddressLine3 = (this.AddressLine3 ?? "").Replace(",,", ",");
        }

        // correct address errors

        if (AddressLine.Same(SuburbOrPlaceOrLocality) || AddressLine.Same(StateOrTerritory) || AddressLine.Same(PostCode) || AddressLine.Same(StateOrTerritory + " " + PostCode))
            this.AddressLine = "";

        // Each line that only repeats the suburb, the state, the postcode or "state postcode" is
        // blanked; for example, AddressLine2 "NSW 2000" with state NSW and postcode 2000 is
        // cleared.
        if (AddressLine2.Same(SuburbOrPlaceOrLocality) || AddressLine2.Same(StateOrTerritory) || AddressLine2.Same(PostCode) || AddressLine2.Same(StateOrTerritory + " " + PostCode))
            this.AddressLine2 = "";

        if (AddressLine3.Same(SuburbOrPlaceOrLocality) || AddressLine3.Same(StateOrTerritory) || AddressLine3.Same(PostCode) || AddressLine3.Same(StateOrTerritory + " " + PostCode))
            this.AddressLine3 = "";

        // Using en-US with user overrides off gives the same casing whatever the machine's culture
        // settings. ToTitleCase leaves words written wholly in capitals unchanged, and the ?? ""
        // guards make all three lines non-null for the length checks below.
        var info = new CultureInfo("en-US", false).TextInfo;
        this.AddressLine = info.ToTitleCase(AddressLine ?? "");
        this.AddressLine2 = info.ToTitleCase(AddressLine2 ?? "");
        this.AddressLine3 = info.ToTitleCase(AddressLine3 ?? "");

        // Joins AddressLine2 onto AddressLine while the two fit under 30 with 3 to spare. For
        // "Unit 4" (6) and "12 Main St" (10), 6 + 10 + 3 = 19 gives "Unit 4 12 Main St";
        // AddressLine3 then moves into AddressLine2 and may join on the next pass.
        while (AddressLine.Length + AddressLine2.Length + 3 < 30 && AddressLine2.HasValue()) // add address line 2 to line 1
        {
            AddressLine += " " + AddressLine2;
            AddressLine2 = AddressLine3;
            AddressLine3 = "";
        }

        while (AddressLine2.HasValue() == false && AddressLine3.HasValue()) // bring up address line 3
        {
            // Closes the gap when AddressLine2 is empty but AddressLine3 is not; one pass is
            // enough because AddressLine3 is emptied.
            AddressLine2 = AddressLine3;
            AddressLine3 = "";
        }

        while (AddressLine.HasValue() == false && AddressLine2.HasValue()) // bring up address line 2
        {
            // Likewise shifts the lines up when AddressLine is empty.
            AddressLine = AddressLine2;
            AddressLine2 = AddressLine3;
            AddressLine3 = "";
        }

        // The suburb is trimmed and title-cased with the same TextInfo, and the state is trimmed
        // and upper-cased; null becomes empty in both.
        SuburbOrPlaceOrLocality = info.ToTitleCase((this.SuburbOrPlaceOrLocality ?? "").Trim());
        StateOrTerritory = (this.StateOrTerritory ?? "").Trim().ToUpper();
        // format single line address

        this.SingleLineAddress = "";

        // SingleLineAddress is rebuilt from scratch as "lines, suburb STATE postcode", for example
        // "Unit 4 12 Main St, Sydney NSW 2000"; empty parts are skipped together with their
        // separators.
        if (AddressLine.HasValue())
            SingleLineAddress = SingleLineAddress + AddressLine.Trim() + ", ";

        if (AddressLine2.HasValue())
            SingleLineAddress = SingleLineAddress + AddressLine2.Trim() + ", ";

        if (AddressLine3.HasValue())
            SingleLineAddress = SingleLineAddress + AddressLine3.Trim() + ", ";

        if (SuburbOrPlaceOrLocality.HasValue())
            SingleLineAddress = SingleLineAddress + SuburbOrPlaceOrLocality.Trim() + " ";

        if (StateOrTerritory.HasValue())
            SingleLineAddress = this.SingleLineAddress + StateOrTerritory.Trim() + " ";

        if (PostCode.HasValue())
            SingleLineAddress += PostCode.Trim();

        // A country other than Australia, as compared by Same, is appended after the postcode.
        if (Country.HasValue() && !Country.Same("Australia"))
            this.SingleLineAddress = this.SingleLineAddress + " " + Country;

        // Trim drops a trailing separator space; a leftover comma, as when only address lines are
        // present, is then stripped by the loop below, so "Unit 4, " ends as "Unit 4".
        this.SingleLineAddress = this.SingleLineAddress.Trim();

        // clean bad ending
        while (SingleLineAddress.HasValue() && SingleLineAddress.EndsWith(','))
            this.SingleLineAddress = SingleLineAddress[..^1].Trim();
    }
}

/// <summary>
/// Code-to-text tables read by CorrectAddress: FloorType is probed with upper-cased keys, while
/// UnitTypes is searched by its text values to spot building names that are only a unit word.
/// </summary>
public static class LookUps
{
    private static readonly Dictionary<string, string> unitTypes = new()
    {
        { "SITE", "Site" },
        { "F", "Flat" },
        { "SHED", "Shed" },
        { "SE", "Suite" },
        { "WKSH", "Workshop" },
        { "TNHS", "Townhouse" },
        { "LOT", "Lot" },
        { "FY", "Factory" },
        { "HSE", "House" },
        { "CTGE", "Cottage" },
        { "MB", "Marine Berth" },
        { "OFF", "Office" },
        { "RM", "Room" },
        { "STU", "Studio" },
        { "DUP", "Duplex" },
        { "TNCY", "Tenancy" },
        { "PTHS", "Penthouse" },
        { "SUBS", "Substation" },
        { "VLLA", "Villa" },
        { "APT", "Apartment" },
        { "U", "Unit" },
        { "SHOP", "Shop" },
        { "KSK", "Kiosk" },
        { "MSNT", "Maisonette" },
        { "ST", "Stall" },
        { "WARD", "Ward" },
        { "WE", "Warehouse" }
    };

    /// <summary>
    /// Returns the shared dictionary itself, so a change made through it is seen by every caller.
    /// </summary>
    public static Dictionary<string, string> UnitTypes => unitTypes;

    /// <summary>
    /// Keys are upper case, so callers must upper-case their input before a lookup, as
    /// CorrectAddress does.
    /// </summary>
    private static readonly Dictionary<string, string> floorType = new()
    {
        { "B", "Basement" },
        { "FL", "Floor" },
        { "G", "Ground" },
        { "L", "Level" },
        { "LG", "Lower ground floor" },
        { "M", "Mezzanine" },
        { "OD", "Observation deck" },
        { "P", "Parking" },
        { "PTHS", "Penthouse" },
        { "PLF", "Platform" },
        { "PDM", "Podium" },
        { "RT", "Rooftop" },
        { "SB", "Sub-basement" },
        { "UG", "Upper ground floor" },
    };

    public static Dictionary<string, string> FloorType => floorType;
}
