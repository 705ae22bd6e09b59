/*
 * Address builds a one-line display string from its parts, while AddressDataDto holds a
 * fine-grained address breakdown whose string fields start empty rather than null.
 */
namespace BraroLio.Portal.Model.Interface
{
	public class Address
	{
		public string[] AddressLine { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string PostCode { get; set; }
		public string Country { get; set; }
		/// <summary>
		/// AddressLine entries are joined with ", ", then city, state and postcode are appended,
		/// and the country only when it is not blank. For example, ["1 Main St","Unit 2"], "Town",
		/// "ST", "1234" with an empty country gives "1 Main St, Unit 2, Town, ST, 1234".
		/// AddressLine must be non-null, because string.Join throws on a null array.
		/// </summary>
		public string SingleLineAddress { get => string.Join(", ", this.AddressLine) + ", " + this.City + ", " + this.State + ", " + this.PostCode + (!string.IsNullOrWhiteSpace(this.Country) ? ", " + this.Country : string.Empty); }
		public string DeliveryId { get; set; } = string.Empty;
		public string GeoLocationId { get; set; } = string.Empty;
	}

	public class AddressDataDto
	{
		public int Id { get; set; }
		public string State { get; set; } = string.Empty;
		public string PostCode { get; set; } = string.Empty;
		public string LotNumber { get; set; } = string.Empty;
		public int HouseNumber { get; set; }
		public int HouseNumberTo { get; set; }
		public string FlatOrUnitType { get; set; } = string.Empty;
		public string FlatOrUnitNumber { get; set; } = string.Empty;
		public string FloorOrLevelType { get; set; } = string.Empty;
		public string FloorOrLevelNumber { get; set; } = string.Empty;
		public string BuildingOrPropertyName { get; set; } = string.Empty;
		public string LocationDescriptor { get; set; } = string.Empty;
		public string HouseNumberSuffix { get; set; } = string.Empty;
		public string StreetName { get; set; } = string.Empty;
		public string StreetType { get; set; } = string.Empty;
		public string StreetSuffix { get; set; } = string.Empty;
		public string SuburbOrPlaceOrLocality { get; set; } = string.Empty;
		public string HouseNumberToSuffix { get; set; } = string.Empty;
		public string AddressLine { get; set; } = string.Empty;
		public string SingleLineAddress { get; set; } = string.Empty;
	}
}
