/*
 * Maps postcode entities, including optional coordinates and bounding edges, to the shapes used
 * for single records, list rows, partial updates and filters. The cast and Select produce the same
 * field set, and both turn a null Region or Geo into an empty string, so consumers see no nulls
 * there. ApplyTo copies only the values that were supplied. Its validator checks the string fields
 * only, and the decimal coordinates have no range rules here.
 */
using System.Linq;
using FluentValidation;
using BraroLio.Portal.Model;
using BraroLio.Settlements.Model.Entities;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public class PostcodeDataDto
    {
        public string Code { get; set; } = string.Empty;
        public string Suburb { get; set; } = string.Empty;
        public string State { get; set; } = string.Empty;
        public string Region { get; set; } = string.Empty;
        public string Geo { get; set; } = string.Empty;
        public decimal? Longitude { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? BoundNorth { get; set; }
        public decimal? BoundEast { get; set; }
        public decimal? BoundSouth { get; set; }
        public decimal? BoundWest { get; set; }

        /// <summary>
        /// A cast of a null Postcode throws, because v is read directly. A postcode stored with
        /// Region null and Latitude null yields Region "" and Latitude null: strings are coalesced,
        /// but the decimals keep their nullability.
        /// </summary>
        public static explicit operator PostcodeDataDto(Postcode v) => new()
        {
            Code = v.Code,
            Suburb = v.Suburb,
            State = v.State,
            Region = v.Region ?? string.Empty,
            Geo = v.Geo ?? string.Empty,
            Longitude = v.Longitude,
            Latitude = v.Latitude,
            BoundNorth = v.BoundNorth,
            BoundEast = v.BoundEast,
            BoundSouth = v.BoundSouth,
            BoundWest = v.BoundWest,
        };
    }

    public class PostcodeItemDto
    {
        public string Code { get; set; } = string.Empty;
        public string Suburb { get; set; } = string.Empty;
        public string State { get; set; } = string.Empty;
        public string Region { get; set; } = string.Empty;
        public string Geo { get; set; } = string.Empty;
        public decimal? Longitude { get; set; }
        public decimal? Latitude { get; set; }
        public decimal? BoundNorth { get; set; }
        public decimal? BoundEast { get; set; }
        public decimal? BoundSouth { get; set; }
        public decimal? BoundWest { get; set; }

        /// <summary>
        /// The null-coalescing happens inside the projection expression, so it becomes part of the
        /// query rather than a step after loading. The result stays an IQueryable that callers can
        /// keep filtering or paging.
        /// </summary>
        public static IQueryable<PostcodeItemDto> Select(IQueryable<Postcode> source)
        {
            return source.Select(v => new PostcodeItemDto
            {
                Code = v.Code,
                Suburb = v.Suburb,
                State = v.State,
                Region = v.Region ?? string.Empty,
                Geo = v.Geo ?? string.Empty,
                Longitude = v.Longitude,
                Latitude = v.Latitude,
                BoundNorth = v.BoundNorth,
                BoundEast = v.BoundEast,
                BoundSouth = v.BoundSouth,
                BoundWest = v.BoundWest,
            });
        }
    }

    public class PostcodeUpdateDto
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

        /// <summary>
        /// String fields use a null check and decimal fields use HasValue. In both cases an omitted
        /// value leaves the entity's current value untouched. For example, an update with only
        /// Longitude = 151.2 changes Longitude alone.
        /// </summary>
        public void ApplyTo(Postcode entity)
        {
            if (Code != null) entity.Code = Code;
            if (Suburb != null) entity.Suburb = Suburb;
            if (State != null) entity.State = State;
            if (Region != null) entity.Region = Region;
            if (Geo != null) entity.Geo = Geo;
            // A coordinate or bound cannot be reset to null through this method. A null in the
            // update is read as "not supplied", so the stored value stays.
            if (Longitude.HasValue) entity.Longitude = Longitude;
            if (Latitude.HasValue) entity.Latitude = Latitude;
            if (BoundNorth.HasValue) entity.BoundNorth = BoundNorth;
            if (BoundEast.HasValue) entity.BoundEast = BoundEast;
            if (BoundSouth.HasValue) entity.BoundSouth = BoundSouth;
            if (BoundWest.HasValue) entity.BoundWest = BoundWest;
        }
    }

    public class PostcodeUpdateDtoValidator : AbstractValidator<PostcodeUpdateDto>
    {
        public PostcodeUpdateDtoValidator()
        {
            // Only the five string fields have rules. A null field is not checked, while "" or a
            // value over 255 characters fails. The decimal fields are accepted with any value.
            RuleFor(x => x.Code).NotEmpty().MaximumLength(255).When(x => x.Code is not null);
            RuleFor(x => x.Suburb).NotEmpty().MaximumLength(255).When(x => x.Suburb is not null);
            RuleFor(x => x.State).NotEmpty().MaximumLength(255).When(x => x.State is not null);
            RuleFor(x => x.Region).NotEmpty().MaximumLength(255).When(x => x.Region is not null);
            RuleFor(x => x.Geo).NotEmpty().MaximumLength(255).When(x => x.Geo is not null);
        }
    }

    /// <summary>
    /// Besides the QueryRequest base members, it carries every entity field as an optional filter,
    /// including the coordinate and bound decimals.
    /// </summary>
    public class PostcodeQueryDto : QueryRequest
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
    }

    public class PostcodeQueryRequestValidator : QueryRequestValidator<PostcodeQueryDto>
    {
        public PostcodeQueryRequestValidator()
        { }
    }

    public class PostcodeDownLoadQueryValidator : DownloadQueryRequestValidator<PostcodeQueryDto>
    {
        public PostcodeDownLoadQueryValidator()
        { }
    }
}
