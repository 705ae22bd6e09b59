/*
 * Maps users between entity and API shapes and controls how user edits are accepted. UserItemDto
 * flattens a User with its Org, Login and customer links, either by converting a loaded entity or
 * by projecting a query. UserUpdateDto holds a partial edit whose ApplyTo copies only the supplied
 * fields onto the entity and its Login, and UserUpdateDtoValidator checks those fields first.
 * UserQueryDto carries list filters, which the query and download validators check through their
 * base classes.
 */
using FluentValidation;
using System.Linq.Expressions;
using System.Text.Json.Serialization;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface
{
    public class UserItemDto
    {
        public int UserId { get; set; }
        public int OrgId { get; set; }
        public string OrgCode { get; set; } = string.Empty;
        public int LoginId { get; set; }
        public string GivenName { get; set; } = string.Empty;
        public string FamilyName { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string UserName { get; set; } = string.Empty;
        public bool EmailVerified { get; set; }
        public bool MobileVerified { get; set; }
        public string OrgUserName { get; set; } = string.Empty;
        public string OrgUserId { get; set; } = string.Empty;
        public bool IsAdmin { get; set; }
        public bool IsOwner { get; set; }
        public string Email { get; set; } = string.Empty;
        public string? Mobile { get; set; }
        public string? DefaultHome { get; set; } = string.Empty;
        public DateTime LastLogin { get; set; }
        public string PictureUrl { get; set; } = string.Empty;
        /// <summary>
        /// Serialized as the enum member's name rather than its number.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public LoginStatus Status { get; set; }
        public string Locale { get; set; } = string.Empty;
        public string UserIdentifier { get; set; } = string.Empty;
        public bool IsActive { get; set; }
        /// <summary>
        /// Starts empty, so a user with no customer links still serializes as an empty list.
        /// </summary>
        public List<int> CustomerIds { get; set; } = new();

        /// <summary>
        /// Reads v.Org, v.Login and v.UserCustomers directly, so all three must be loaded and
        /// non-null or a NullReferenceException is thrown. Select below repeats the same mapping
        /// for queries, and the two must change together.
        /// </summary>
        public static explicit operator UserItemDto(User v)
        {
            return new UserItemDto()
            {
                UserId = v.UserId,
                OrgId = v.OrgId,
                OrgCode = v.Org.OrgCode,
                LoginId = v.LoginId,
                GivenName = v.Login.GivenName,
                FamilyName = v.Login.FamilyName,
                Name = v.Login.Name,
                UserName = v.Login.UserName,
                EmailVerified = v.Login.EmailVerified,
                MobileVerified = v.Login.MobileVerified,
                OrgUserName = v.OrgUserName,
                OrgUserId = v.OrgUserId,
                IsAdmin = v.IsAdmin,
                IsOwner = v.IsOwner,
                Email = v.Login.Email,
                Mobile = v.Login.Mobile,
                LastLogin = v.Login.LastLogin,
                PictureUrl = v.Login.PictureUrl,
                Status = v.Login.Status,
                UserIdentifier = v.Login.UserIdentifier,
                Locale = v.Login.Locale,
                IsActive = v.IsActive,
                DefaultHome = v.Login.DefaultHome,
                CustomerIds = v.UserCustomers.Select(x => x.CustomerId).ToList()
            };
        }

        /// <summary>
        /// This is the query form of the conversion above. It is kept as an expression so the query
        /// provider fetches only these values, including the customer ids, without loading full
        /// entities.
        /// </summary>
        public static IQueryable<UserItemDto> Select(IQueryable<User> source)
        {
            return source.Select(v => new UserItemDto()
            {
                UserId = v.UserId,
                OrgId = v.OrgId,
                OrgCode = v.Org.OrgCode,
                LoginId = v.LoginId,
                GivenName = v.Login.GivenName,
                FamilyName = v.Login.FamilyName,
                Name = v.Login.Name,
                UserName = v.Login.UserName,
                EmailVerified = v.Login.EmailVerified,
                MobileVerified = v.Login.MobileVerified,
                OrgUserName = v.OrgUserName,
                OrgUserId = v.OrgUserId,
                IsAdmin = v.IsAdmin,
                IsOwner = v.IsOwner,
                Email = v.Login.Email,
                Mobile = v.Login.Mobile,
                LastLogin = v.Login.LastLogin,
                PictureUrl = v.Login.PictureUrl,
                Status = v.Login.Status,
                UserIdentifier = v.Login.UserIdentifier,
                Locale = v.Login.Locale,
                IsActive = v.IsActive,
                DefaultHome = v.Login.DefaultHome,
                CustomerIds = v.UserCustomers.Select(x => x.CustomerId).ToList()
            });
        }
    }

    public class UserUpdateDto
    {
        public string? GivenName { get; set; }
        public string? FamilyName { get; set; }
        public string? Name { get; set; }
        public string? UserName { get; set; }
        public string? Mobile { get; set; }
        public string? Email { get; set; }
        public bool? IsAdmin { get; set; }
        public bool? IsOwner { get; set; }
        public bool? IsActive { get; set; }
        public string? PictureUrl { get; set; }
        public string? DefaultHome { get; set; }
        public int? LoginId { get; set; }

        /// <summary>
        /// This is a partial update: a null flag, or a name that is null, empty or only whitespace,
        /// leaves the entity as it is. An edit therefore can't clear GivenName, FamilyName,
        /// UserName or DefaultHome.
        /// </summary>
        public void ApplyTo(User entity)
        {
            if (IsAdmin.HasValue)
            {
                entity.IsAdmin = IsAdmin.Value;
            }

            if (IsOwner.HasValue)
            {
                entity.IsOwner = IsOwner.Value;
            }

            if (!string.IsNullOrWhiteSpace(GivenName))
            {
                entity.Login.GivenName = GivenName;
            }

            if (!string.IsNullOrWhiteSpace(FamilyName))
            {
                entity.Login.FamilyName = FamilyName;
            }

            // The user name is written to both the login and OrgUserName, so the two stay equal.
            if (!string.IsNullOrWhiteSpace(UserName))
            {
                entity.Login.UserName = UserName;
                entity.OrgUserName = UserName;
            }

            // Email is checked only for null, so an empty string is written. Any real change
            // clears EmailVerified, while sending the same address again keeps it.
            if (Email != null && entity.Login.Email != Email)
            {
                entity.Login.Email = Email;
                entity.Login.EmailVerified = false;
            }

            if (PictureUrl != null && entity.Login.PictureUrl != PictureUrl)
            {
                entity.Login.PictureUrl = PictureUrl;
            }

            if (IsActive.HasValue)
            {
                entity.IsActive = IsActive.Value;
            }

            if (!string.IsNullOrWhiteSpace(DefaultHome))
            {
                entity.Login.DefaultHome = DefaultHome;
            }

            // && binds tighter than ||, so Name is rebuilt whenever GivenName is given, or when
            // FamilyName is given and Name is not. It reads the entity after the edits above and
            // must stay after them: GivenName Ann with a stored FamilyName Lee gives Ann Lee, and
            // an empty family name gives Ann after Trim. A supplied Name is never copied to the
            // entity.
            if (!string.IsNullOrEmpty(GivenName) || !string.IsNullOrEmpty(FamilyName) && string.IsNullOrEmpty(Name))
            {
                Name = (entity.Login.GivenName + " " + entity.Login.FamilyName).Trim();
                entity.Login.Name = Name;
            }

            // Changing the mobile clears MobileVerified; a null or identical number leaves it alone.
            if (Mobile != null && entity.Login.Mobile != Mobile)
            {
                entity.Login.Mobile = Mobile;
                entity.Login.MobileVerified = false;
            }
        }

        /// <summary>
        /// This overload copies in the other direction from the one above: it overwrites this DTO's
        /// names, user name, mobile, login id and default home with the data DTO's values. Email,
        /// PictureUrl and the flags keep their current values.
        /// </summary>
        public void ApplyTo(UserDataDto dataDto)
        {
            FamilyName = dataDto.FamilyName;
            GivenName = dataDto.GivenName;
            UserName = dataDto.UserName;
            Mobile = dataDto.Mobile;
            LoginId = dataDto.LoginId;
            DefaultHome = dataDto.DefaultHome;
        }
    }

    public class UserAssociateRecordsDto
    {
        public List<string> Customers { get; set; } = [];
        public List<string> Accounts { get; set; } = [];
    }
    public class UserUpdateDtoValidator : AbstractValidator<UserUpdateDto>
    {
        public UserUpdateDtoValidator()
        {
            // When applies to every rule in the chain, so a null GivenName skips validation while
            // an empty string fails NotEmpty. The pattern has no anchors, so Matches passes if any
            // part of the value matches, and WithMessage replaces only the message of Matches.
            RuleFor(x => x.GivenName)
                .NotEmpty()
                .MaximumLength(128)
                .Matches("[a-zA-z_]+[a-zA-z0-9]*")
                .When(x => x.GivenName != null)
                .WithMessage("Invalid Given Name");

            RuleFor(x => x.FamilyName)
                .NotEmpty()
                .MaximumLength(128)
                .Matches("[a-zA-z_]+[a-zA-z0-9]*")
                .When(x => x.FamilyName != null)
                .WithMessage("Invalid Family Name");

            RuleFor(x => x.Name)
                .NotEmpty()
                .MaximumLength(128)
                .Matches("[a-zA-z_]+[a-zA-z0-9]*")
                .When(x => x.Name != null)
                .WithMessage("Invalid Name");

            // A non-null UserName needs 10 to 128 characters and must match
            // Constants.Options.CodenameValidation.
            RuleFor(x => x.UserName)
                .NotEmpty()
                .MaximumLength(128)
                .MinimumLength(10)
                .Matches(Constants.Options.CodenameValidation)
                .When(x => x.UserName != null)
                .WithMessage("Invalid User Name");

            // The When clause already skips null or empty input, so the inner check sees only
            // non-empty numbers. These must be 10 to 50 characters and pass IsValidMobileNumber,
            // so a 9-digit number fails on length alone.
            RuleFor(x => x.Mobile)
                .Must(x =>
                {
                    if (!string.IsNullOrEmpty(x))
                    {
                        var length = x.Length;
                        return length <= 50 && length >= 10 && x.IsValidMobileNumber();
                    }
                    return true;

                })
                .When(x => !string.IsNullOrEmpty(x.Mobile))
                .WithMessage("Invalid Mobile");

            // A non-null Email must be 5 to 128 characters and pass two checks: FluentValidation's
            // ASP.NET Core compatible check, which only looks for one @ that is neither first nor
            // last, and the IsValidEmailAddress extension.
            RuleFor(x => x.Email)
                .NotEmpty()
                .MaximumLength(128)
                .MinimumLength(5)
                .EmailAddress(FluentValidation.Validators.EmailValidationMode.AspNetCoreCompatible)
                .Must(x => x.IsValidEmailAddress(false))
                .When(x => x.Email != null)
                .WithMessage("Invalid Email");

            RuleFor(x => x.PictureUrl)
                .Must(x => ValidateUri(x))
                .When(x => x.PictureUrl != null)
                .WithMessage("Invalid Picture Url");
        }

        /// <summary>
        /// Treats null or empty as valid; any other value must parse as an absolute URI, so a
        /// relative path such as images/a.png fails.
        /// </summary>
        public bool ValidateUri(string uri)
        {
            if (string.IsNullOrEmpty(uri))
            {
                return true;
            }

            return Uri.TryCreate(uri, UriKind.Absolute, out _);
        }
    }

    public class UserQueryDto : QueryRequest
    {
        public string? OrgCode { get; set; }
        public string? GivenName { get; set; }
        public string? FamilyName { get; set; }
        public string? Name { get; set; }
        public string? UserName { get; set; }
        public bool? EmailVerified { get; set; }
        public bool? MobileVerified { get; set; }
        public string? OrgUserName { get; set; }
        public string? OrgUserId { get; set; }
        public bool? IsAdmin { get; set; }
        public bool? IsOwner { get; set; }
        public int[]? UserIdList { get; set; }
        public string[]? UserIdentifierList { get; set; }
        public int[]? ExcludeUserIdList { get; set; }
        public int? CustomerId { get; set; }
        public List<int>? GroupTypes { get; set; }
    }

    public class UserQueryRequestValidator : QueryRequestValidator<UserQueryDto>
    {
        public UserQueryRequestValidator()
        {
        }
    }

    /// <summary>
    /// Adds no rules of its own; download requests get their checks from
    /// DownloadQueryRequestValidator.
    /// </summary>
    public class UserDownLoadQueryValidator : DownloadQueryRequestValidator<UserQueryDto>
    {
        public UserDownLoadQueryValidator()
        {
        }
    }
}
