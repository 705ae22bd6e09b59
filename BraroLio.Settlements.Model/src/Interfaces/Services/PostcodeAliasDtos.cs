/*
 * Moves postcode alias records between the entity and its transfer shapes. The explicit cast gives
 * a single-record view, and Select gives a composable list projection. ApplyTo and its validator
 * together handle partial edits, and the query DTO carries the filter fields. Callers should
 * validate an update before ApplyTo, because ApplyTo writes any non-null string it is given.
 */
using System.Linq;
using FluentValidation;
using BraroLio.Portal.Model;
using BraroLio.Settlements.Model.Entities;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public class PostcodeAliasDataDto
    {
        public string Postcode { get; set; } = string.Empty;
        public string Suburb { get; set; } = string.Empty;
        public string State { get; set; } = string.Empty;
        public string Geo { get; set; } = string.Empty;

        /// <summary>
        /// A cast such as (PostcodeAliasDataDto)alias copies all four fields. Because v is
        /// dereferenced directly, casting a null entity throws NullReferenceException.
        /// </summary>
        public static explicit operator PostcodeAliasDataDto(PostcodeAlias v) => new()
        {
            Postcode = v.Postcode,
            Suburb = v.Suburb,
            State = v.State,
            Geo = v.Geo,
        };
    }

    public class PostcodeAliasItemDto
    {
        public string Postcode { get; set; } = string.Empty;
        public string Suburb { get; set; } = string.Empty;
        public string State { get; set; } = string.Empty;
        public string Geo { get; set; } = string.Empty;

        /// <summary>
        /// Nothing runs until the result is enumerated. Callers can add Where, OrderBy or Skip
        /// after this projection, and those steps compose with the source query.
        /// </summary>
        public static IQueryable<PostcodeAliasItemDto> Select(IQueryable<PostcodeAlias> source)
        {
            return source.Select(v => new PostcodeAliasItemDto
            {
                Postcode = v.Postcode,
                Suburb = v.Suburb,
                State = v.State,
                Geo = v.Geo,
            });
        }
    }

    public class PostcodeAliasUpdateDto
    {
        public string? Postcode { get; set; }
        public string? Suburb { get; set; }
        public string? State { get; set; }
        public string? Geo { get; set; }

        /// <summary>
        /// Each field is copied only when it is non-null, so an update carrying only Suburb changes
        /// that one column. A property cannot be cleared through this method, because null means
        /// "leave as is".
        /// </summary>
        public void ApplyTo(PostcodeAlias entity)
        {
            if (Postcode != null) entity.Postcode = Postcode;
            if (Suburb != null) entity.Suburb = Suburb;
            if (State != null) entity.State = State;
            if (Geo != null) entity.Geo = Geo;
        }
    }

    public class PostcodeAliasUpdateDtoValidator : AbstractValidator<PostcodeAliasUpdateDto>
    {
        public PostcodeAliasUpdateDtoValidator()
        {
            // Null fields are exempt, which matches ApplyTo skipping them. A supplied value must
            // be non-blank and at most 255 characters, so Postcode "" is rejected rather than
            // written as blank.
            RuleFor(x => x.Postcode).NotEmpty().MaximumLength(255).When(x => x.Postcode is not null);
            RuleFor(x => x.Suburb).NotEmpty().MaximumLength(255).When(x => x.Suburb is not null);
            RuleFor(x => x.State).NotEmpty().MaximumLength(255).When(x => x.State is not null);
            RuleFor(x => x.Geo).NotEmpty().MaximumLength(255).When(x => x.Geo is not null);
        }
    }

    public class PostcodeAliasQueryDto : QueryRequest
    {
        public string? Postcode { get; set; }
        public string? Suburb { get; set; }
        public string? State { get; set; }
        public string? Geo { get; set; }
    }

    public class PostcodeAliasQueryRequestValidator : QueryRequestValidator<PostcodeAliasQueryDto>
    {
        public PostcodeAliasQueryRequestValidator()
        { }
    }

    public class PostcodeAliasDownLoadQueryValidator : DownloadQueryRequestValidator<PostcodeAliasQueryDto>
    {
        public PostcodeAliasDownLoadQueryValidator()
        { }
    }
}
