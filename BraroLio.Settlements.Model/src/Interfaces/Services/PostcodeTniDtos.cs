/*
 * Handles postcode-to-Tni pairs: the cast gives a single-record view, Select gives a composable
 * list projection, and ApplyTo with its validator performs partial edits. The query DTO adds
 * optional Postcode and Tni filters to QueryRequest. Its two validators rely on the rules their
 * base classes set up.
 */
using System.Linq;
using FluentValidation;
using BraroLio.Portal.Model;
using BraroLio.Settlements.Model.Entities;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public class PostcodeTniDataDto
    {
        public string Postcode { get; set; } = string.Empty;
        public string Tni { get; set; } = string.Empty;

        /// <summary>
        /// Copies both strings as they are. Casting a null entity throws NullReferenceException,
        /// because v is dereferenced.
        /// </summary>
        public static explicit operator PostcodeTniDataDto(PostcodeTni v) => new()
        {
            Postcode = v.Postcode,
            Tni = v.Tni,
        };
    }

    public class PostcodeTniItemDto
    {
        public string Postcode { get; set; } = string.Empty;
        public string Tni { get; set; } = string.Empty;

        /// <summary>
        /// The mapping is deferred until enumeration, and callers can compose further operators
        /// onto the returned IQueryable.
        /// </summary>
        public static IQueryable<PostcodeTniItemDto> Select(IQueryable<PostcodeTni> source)
        {
            return source.Select(v => new PostcodeTniItemDto
            {
                Postcode = v.Postcode,
                Tni = v.Tni,
            });
        }
    }

    public class PostcodeTniUpdateDto
    {
        public string? Postcode { get; set; }
        public string? Tni { get; set; }

        /// <summary>
        /// Writes only non-null values, so an update with Tni alone keeps the existing Postcode.
        /// </summary>
        public void ApplyTo(PostcodeTni entity)
        {
            if (Postcode != null) entity.Postcode = Postcode;
            if (Tni != null) entity.Tni = Tni;
        }
    }

    public class PostcodeTniUpdateDtoValidator : AbstractValidator<PostcodeTniUpdateDto>
    {
        public PostcodeTniUpdateDtoValidator()
        {
            // Null skips both checks, while a present value must be non-blank and at most 255
            // characters.
            RuleFor(x => x.Postcode).NotEmpty().MaximumLength(255).When(x => x.Postcode is not null);
            RuleFor(x => x.Tni).NotEmpty().MaximumLength(255).When(x => x.Tni is not null);
        }
    }

    public class PostcodeTniQueryDto : QueryRequest
    {
        public string? Postcode { get; set; }
        public string? Tni { get; set; }
    }

    public class PostcodeTniQueryRequestValidator : QueryRequestValidator<PostcodeTniQueryDto>
    {
        public PostcodeTniQueryRequestValidator()
        { }
    }

    public class PostcodeTniDownLoadQueryValidator : DownloadQueryRequestValidator<PostcodeTniQueryDto>
    {
        public PostcodeTniDownLoadQueryValidator()
        { }
    }
}
