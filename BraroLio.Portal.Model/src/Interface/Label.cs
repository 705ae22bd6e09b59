/*
 * Moves label data between the Label entity and callers. LabelDataDto is built from an entity,
 * while LabelCreateDto and LabelUpdateDto write input back onto an entity through ApplyTo. Create
 * input skips empty strings and update input skips nulls, so both leave untouched fields as they
 * were. Each validator mirrors its DTO: create requires a name and description, and update checks
 * only fields that were sent. Both validators expose ValidateValue for checking one property at a
 * time.
 */
using FluentValidation;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface
{
    public class LabelDataDto
    {
        public string LabelEntityType { get; set; } = String.Empty;
        public bool ReadOnly { get; set; } = false;
        public int? OwnerUserId { get; set; } = null;

        public int LabelID { get; set; }
        public string LabelName { get; set; } = String.Empty;
        public string LabelDescription { get; set; } = String.Empty;
        public string LabelColour { get; set; } = String.Empty;

        public IEnumerable<string> Items { get; set; } = new List<string>();
        public string OwnerUserName { get; set; } = string.Empty;

        /// <summary>
        /// OwnerUserName falls back to empty when the owner or its login is absent. Items is a
        /// deferred Select over LabelMembers, so member keys are read when Items is enumerated, not
        /// during this conversion.
        /// </summary>
        public static explicit operator LabelDataDto(Label label)
        {
            return new LabelDataDto
            {
                LabelID = label.LabelId,
                LabelEntityType = label.LabelEntityTypeName,
                LabelColour = label.Colour,
                LabelDescription = label.LabelDescription,
                LabelName = label.LabelName,
                ReadOnly = label.ReadOnlyLabel,
                OwnerUserId = label.OwnerUserId,
                OwnerUserName = label.OwnerUser?.Login?.Name ?? string.Empty,
                Items = label.LabelMembers.Select(x => x.MemberKey),
            };
        }
    }


    public class LabelCreateDto
    {
        public string LabelName { get; set; } = string.Empty;
        public string LabelDescription { get; set; } = string.Empty;
        public string Colour { get; set; } = string.Empty;
        public bool ReadOnlyLabel { get; set; } = false;
        /// <summary>
        /// A field left as an empty string keeps the entity's current value. Name and description
        /// are trimmed, while colour is stored as given. ReadOnlyLabel is always written, so false
        /// clears a flag already set on the entity.
        /// </summary>
        public void ApplyTo(Label entity)
        {
            if (LabelName != "")
            {
                entity.LabelName = LabelName.Trim();
            }
            if (LabelDescription != "")
            {
                entity.LabelDescription = LabelDescription.Trim();
            }
            if (Colour != "")
            {
                entity.Colour = Colour;
            }
            entity.ReadOnlyLabel = this.ReadOnlyLabel;
        }
    }
   
    public class LabelUpdateDto
    {
        public string? LabelName { get; set; } 
        public string? LabelDescription { get; set; } 
        public string? Colour { get; set; } 
        /// <summary>
        /// Null (the default) leaves the read-only flag unchanged.
        /// </summary>
        public bool? ReadOnlyLabel { get; set; }

        /// <summary>
        /// Null means leave unchanged, and any non-null value is applied, so a name of '  Red '
        /// stores 'Red'. LabelUpdateDtoValidator rejects empty or whitespace strings for any
        /// non-null field, so a validated update never blanks a field.
        /// </summary>
        public void ApplyTo(Label entity)
        {
            if (LabelName != null)
            {
                entity.LabelName = LabelName.Trim();
            }
            if (LabelDescription != null)
            {
                entity.LabelDescription = LabelDescription.Trim();
            }
            if (Colour != null)
            {
                entity.Colour = Colour;
            }
            if (ReadOnlyLabel.HasValue)
            {
                entity.ReadOnlyLabel = ReadOnlyLabel.Value;
            }

        }
    }

    public class LabelUpdateDtoValidator : AbstractValidator<LabelUpdateDto>
    {
        /// <summary>
        /// Every rule runs only when its field is non-null, matching ApplyTo, so a request that
        /// sends only Colour is checked only on Colour. A name must be 1 to 25 characters and match
        /// LabelNameValidation, and a description at most 100 characters.
        /// </summary>
        public LabelUpdateDtoValidator()
        {
            RuleFor(x => x.LabelName).NotEmpty().MaximumLength(25).Matches(Constants.Options.LabelNameValidation).WithMessage("Please Remove Brackets, Parentheses, Punctuation, and Any Extra Spaces at the Start or End.").When(x => x.LabelName != null);
            RuleFor(x => x.LabelDescription).NotEmpty().MaximumLength(100).When(x => x.LabelDescription != null);
            // Accepts # followed by 3, 6 or 8 hex digits, for example #abc, #112233 or #11223344.
            // MaximumLength(9) matches the 8-digit form.
            RuleFor(x => x.Colour).NotEmpty().MaximumLength(9).Matches(Constants.Options.ColourCodeValidation).When(x => x.Colour != null);
        }
            /// <summary>
            /// Casts the model to LabelUpdateDto, runs only the named property's rules, and returns
            /// an empty array when valid or the error messages otherwise.
            /// </summary>
            public Func<object, string, Task<IEnumerable<string>>> ValidateValue
        {
            get
            {
                return async (model, propertyName) =>
                {
                    var result = await ValidateAsync(ValidationContext<LabelUpdateDto>.CreateWithOptions((LabelUpdateDto)model, x => x.IncludeProperties(propertyName)));
                    if (result.IsValid)
                        return Array.Empty<string>();
                    return result.Errors.Select(e => e.ErrorMessage);
                };
            }
        }
    }
    public class LabelCreateDtoValidator : AbstractValidator<LabelCreateDto>
    {
        /// <summary>
        /// Name and description are always required here, unlike the update rules. Colour is
        /// optional and is checked only when non-empty, matching ApplyTo, which skips an empty
        /// colour.
        /// </summary>
        public LabelCreateDtoValidator()
        {
            RuleFor(x => x.LabelName).NotEmpty().MaximumLength(25).Matches(Constants.Options.LabelNameValidation).WithMessage("Please Remove Brackets, Parentheses, Punctuation, and Any Extra Spaces at the Start or End.");
            RuleFor(x => x.LabelDescription).NotEmpty().MaximumLength(100);
            RuleFor(x => x.Colour).NotEmpty().MaximumLength(9).Matches(Constants.Options.ColourCodeValidation).When(x => !string.IsNullOrEmpty(x.Colour));

        }

        /// <summary>
        /// Same per-property delegate as the update validator, but it casts the model to
        /// LabelCreateDto.
        /// </summary>
        public Func<object, string, Task<IEnumerable<string>>> ValidateValue
        {
            get
            {
                return async (model, propertyName) =>
                {
                    var result = await ValidateAsync(ValidationContext<LabelCreateDto>.CreateWithOptions((LabelCreateDto)model, x => x.IncludeProperties(propertyName)));
                    if (result.IsValid)
                        return Array.Empty<string>();
                    return result.Errors.Select(e => e.ErrorMessage);
                };
            }
        }
    }
}
