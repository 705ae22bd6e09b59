/*
 * Handles partial edits of a Login. LoginUpdateDto holds optional new values,
 * LoginUpdateDtoValidator checks only the ones that are supplied, and ApplyTo copies the non-null
 * ones onto the entity. The second ApplyTo fills the DTO from a LoginDataDto and turns empty
 * strings into null, so they count as not supplied. LoginQueryDto carries filters for searching
 * and downloading logins, and its status list is read and written as enum names.
 */
using FluentValidation;
using System.Text.Json;
using System.Text.Json.Serialization;
using BraroLio.Common;
using BraroLio.Common.Enums;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

public class LoginUpdateDto : IApply<Login>
{
    public string UserIdentifier { get; set; }

    public string GivenName { get; set; }

    public string FamilyName { get; set; }

    public string Name { get; set; }

    public string UserName { get; set; }

    public string Mobile { get; set; }

    public string Locale { get; set; }

    public string Language { get; set; }

    public string LastOrg { get; set; }

    public string PictureUrl { get; set; }

    public string Email { get; set; }

    public string DefaultHome { get; set; }
 
    /// <summary>
    /// Null means keep the current value; any non-null value, even an empty string, overwrites it.
    /// Returns the same target instance, so calls can be chained.
    /// </summary>
    public Login ApplyTo(Login target)
    {
        target.UserIdentifier = UserIdentifier ?? target.UserIdentifier;
        target.GivenName = GivenName ?? target.GivenName;
        target.FamilyName = FamilyName ?? target.FamilyName;
        target.Name = Name ?? target.Name;
        target.UserName = UserName ?? target.UserName;
        target.Mobile = Mobile ?? target.Mobile;
        target.LastOrg = LastOrg ?? target.LastOrg;
        target.Locale = Locale ?? target.Locale;
        target.Email = Email ?? target.Email;
        target.PictureUrl = PictureUrl ?? target.PictureUrl;
        target.DefaultHome = DefaultHome ?? target.DefaultHome;
        return target;
    }

    /// <summary>
    /// Copies values from a LoginDataDto into this DTO so that a later ApplyTo(Login) can persist
    /// them. A null dataDto leaves everything unchanged.
    /// </summary>
    public void ApplyTo(LoginDataDto dataDto)
    {
        if (dataDto == null) return;

        // Empty strings become null, e.g. a FamilyName of "" leaves the entity's family name
        // untouched when applied. Name, Email, LastOrg and PictureUrl are not touched here and
        // keep whatever this DTO already holds.
        FamilyName = string.IsNullOrEmpty(dataDto.FamilyName) ? null : dataDto.FamilyName;
        GivenName = string.IsNullOrEmpty(dataDto.GivenName) ? null : dataDto.GivenName;
        UserName = string.IsNullOrEmpty(dataDto.UserName) ? null : dataDto.UserName;
        Mobile = string.IsNullOrEmpty(dataDto.Mobile) ? null : dataDto.Mobile;
        Locale = string.IsNullOrEmpty(dataDto.Locale) ? null : dataDto.Locale;
        Language = string.IsNullOrEmpty(dataDto.Language) ? null : dataDto.Language;
        UserIdentifier = string.IsNullOrEmpty(dataDto.UserIdentifier) ? null : dataDto.UserIdentifier;
        DefaultHome = string.IsNullOrEmpty(dataDto.DefaultHome) ? null : dataDto.DefaultHome;
    }
}

/// <summary>
/// Every rule is guarded by a not-null or not-empty When, so an omitted field passes. For the
/// NotEmpty rules, an empty string still fails.
/// </summary>
public class LoginUpdateDtoValidator : AbstractValidator<LoginUpdateDto>
{
    public LoginUpdateDtoValidator()
    {
        // When applies to all validators before it in the chain. WithMessage replaces only the
        // text of the last one.
        RuleFor(x => x.UserIdentifier)
            .NotEmpty()
            .MaximumLength(128)
            .When(x => x.UserIdentifier != null)
            .WithMessage("Invalid User Identifier");

        // Requires 5–128 characters that pass both FluentValidation's email check and the
        // IsValidEmailAddress extension.
        RuleFor(x => x.Email)
            .NotEmpty()
            .MaximumLength(128)
            .MinimumLength(5)
            .EmailAddress()
            .Must(x => x.IsValidEmailAddress())
            .When(x => x.Email != null)
            .WithMessage("Invalid Email");

        // Accepts only strings that Uri.TryCreate parses as absolute, so a relative path such as
        // "img/a.png" fails.
        RuleFor(x => x.PictureUrl)
            .NotEmpty()
            .Must(uri => Uri.TryCreate(uri, UriKind.Absolute, out _))
            .When(x => x.PictureUrl != null)
            .WithMessage("Invalid Picture Url");

        RuleFor(x => x.GivenName)
            .NotEmpty()
            .MaximumLength(128)
            .When(x => x.GivenName != null)
            .WithMessage("Invalid Given Name");

        RuleFor(x => x.FamilyName)
            .NotEmpty()
            .MaximumLength(128)
            .When(x => x.FamilyName != null)
            .WithMessage("Invalid Family Name");

        RuleFor(x => x.Name)
            .NotEmpty()
            .MaximumLength(128)
            .When(x => x.Name != null)
            .WithMessage("Invalid Name");

        RuleFor(x => x.UserName)
            .NotEmpty()
            .MaximumLength(128)
            .When(x => x.UserName != null)
            .WithMessage("Invalid Username");

        // When already skips null and empty values, so the length is always positive inside Must.
        // The number needs 10–50 characters and must pass IsValidMobileNumber, so "12345" fails on
        // length.
        RuleFor(x => x.Mobile)
            .Must(x =>
            {
                var length = x?.Length;
                if (length.HasValue && length > 0)
                {
                    return length <= 50 && length >= 10 && x.IsValidMobileNumber();
                }
                else
                {
                    return true;
                };
            })
            .When(x => !string.IsNullOrEmpty(x.Mobile))
            .WithMessage("Invalid Mobile");
    }
}

/// <summary>
/// Search filters for logins, used by both the query validator and the download validator below.
/// </summary>
public class LoginQueryDto : QueryRequest
{
    public string Email { get; set; }

    public string Mobile { get; set; }

    [JsonConverter(typeof(LoginStatusListConverter))]
    public System.Collections.Generic.List<LoginStatus> LoginStatus { get; set; }

    /// <summary>
    /// Reads and writes the status list with its own options holding a JsonStringEnumConverter, so
    /// statuses travel as names whatever serializer options the caller passes.
    /// </summary>
    private sealed class LoginStatusListConverter : JsonConverter<System.Collections.Generic.List<LoginStatus>>
    {
        private static readonly JsonSerializerOptions EnumOptions = new() { Converters = { new JsonStringEnumConverter() } };

        public override System.Collections.Generic.List<LoginStatus> Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            => JsonSerializer.Deserialize<System.Collections.Generic.List<LoginStatus>>(ref reader, EnumOptions);

        public override void Write(Utf8JsonWriter writer, System.Collections.Generic.List<LoginStatus> value, JsonSerializerOptions options)
            => JsonSerializer.Serialize(writer, value, EnumOptions);
    }

    public System.Collections.Generic.List<UserRole> Roles { get; set; }

    public string OrgCode { get; set; }

    public bool? IsAlsalioAdmin { get; set; }

    public bool? IsAlsalioOwner { get; set; }

    public string Role { get; set; }
}

/// <summary>
/// Adds no rules beyond those QueryRequestValidator sets up.
/// </summary>
public class LoginQueryDtoValidator : QueryRequestValidator<LoginQueryDto>
{
    public LoginQueryDtoValidator()
    {
    }
}

/// <summary>
/// Adds no rules beyond those of DownloadQueryRequestValidator, for the download form of the same
/// query.
/// </summary>
public class LoginDownLoadQueryValidator : DownloadQueryRequestValidator<LoginQueryDto>
{
    public LoginDownLoadQueryValidator() {}
}
