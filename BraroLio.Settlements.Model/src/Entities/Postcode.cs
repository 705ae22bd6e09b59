/*
 * Three plain lookup shapes: a postcode with suburb, state, region, longitude, latitude and north,
 * east, south and west bounds; an alias row of postcode, suburb, state and Geo; and a pairing of a
 * postcode with a Tni string. Every property is nullable, and each type has a parameterless
 * constructor, so a new instance starts with every value null.
 */
namespace BraroLio.Settlements.Model.Entities
{
    public class Postcode
    {
        public string? Code { get; set; }
        public string? Suburb { get; set; }
        public string? State { get; set; }
        public string? Region { get; set; }
        public string? Geo { get; set; }
        public decimal? Longitude { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? BoundNorth { get; set; }
        public decimal? BoundEast { get; set; }
        public decimal? BoundSouth { get; set; }
        public decimal? BoundWest { get; set; }

        public Postcode(){}
    }

    public class PostcodeAlias
    {
        public string? Postcode { get; set; }
        public string? Suburb { get; set; }
        public string? State { get; set; }
        public string? Geo { get; set; }

        public PostcodeAlias(){}
    }

    public class PostcodeTni
    {
        public string? Postcode { get; set; }
        public string? Tni { get; set; }

        public PostcodeTni(){}
    }
}
