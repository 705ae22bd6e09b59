/*
 * Address shapes: a structured update with unit, floor, street and locality parts plus a
 * single-line form, a free-text item and query, and a physical address extending Address with
 * coordinates.
 */
using System.Text.Json;

using FluentValidation;

namespace BraroLio.Portal.Model.Interface;


public class AddressUpdateDto
{
    public string State { get; set; }

    public string PostCode { get; set; }

    public int Id { get; set; }

    public string LotNumber { get; set; }

    public string FlatOrUnitType { get; set; }

    public string FlatOrUnitNumber { get; set; }

    public string FloorOrLevelType { get; set; }

    public string FloorOrLevelNumber { get; set; }

    public string BuildingOrPropertyName { get; set; }

    public string LocationDescriptor { get; set; }

    /// <summary>
    /// HouseNumber and HouseNumberTo are non-nullable ints, so an absent number reads as 0.
    /// </summary>
    public int HouseNumber { get; set; }

    public string HouseNumberSuffix { get; set; }

    public string StreetName { get; set; }

    public string StreetType { get; set; }

    public string StreetSuffix { get; set; }

    public string SuburbOrPlaceOrLocality { get; set; }

    public int HouseNumberTo { get; set; }

    public string HouseNumberToSuffix { get; set; }

    public string SingleLineAddress { get; set; }
}


public class AddressItemDto
{
    public string Address { get; set; }

}
public class AddressQueryDto : QueryRequest
{
        public string Address { get; set; }
    
} 

public class AddressPhyscial : Address
{
    public GeoCordinates GeoCordinates { get; set; }
}

/// <summary>
/// As a positional record, two values with equal latitude and longitude compare equal; decimal
/// keeps coordinates free of binary rounding.
/// </summary>
public record GeoCordinates(decimal Latitude, decimal Longitude);
