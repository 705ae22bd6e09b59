using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using BraroLio.Common.Enums;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Model.Interface;

/// <summary>
/// Full detail view of one login, including every organisation membership the login holds.
/// </summary>
public class LoginDataDto
{
    /// <summary>
    /// A Unique Identifer for this Login (users might login multiple time and have multiple invitations. This is the actual login - like an employee Number at a company)
    /// </summary>
    public int LoginId { get; set; }

    public string Email { get; set; } = string.Empty;

    /// <summary>
    ///  Confirm that the Email Address is Still Valid
    /// </summary>
    public bool EmailVerified { get; set; }

    /// <summary>
    /// A Generated Unique Code that must be returned to verify the Email Address.
    /// </summary>
    public string EmailVerificationCode { get; set; }

    /// <summary>
    /// A Generated Unique Identifier - in case the actual Email Address of the Signin changes (eg. the user decides to use Apple instead of Google for Login)
    /// </summary>
    public string UserIdentifier { get; set; } = string.Empty;

    /// <summary>
    /// The First Name of the User (delivered by IDP)
    /// </summary>
    public string GivenName { get; set; } = string.Empty;

    /// <summary> 
    /// The Last Name of the User (delivered by IDP)
    /// </summary>
    public string FamilyName { get; set; } = string.Empty;

    /// <summary>
    /// The Full Name of the User (delivered by IDP)
    /// </summary>
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// The UserName will autoincrement after comparing the User's Name to the DB - delievered or partial-name.1 or smithj.3 (No Spaces - Sometimes used in Messages)
    /// </summary>
    public string UserName { get; set; } = string.Empty;

    /// <summary>
    /// (this might not be verified) - the mobile of the Login
    /// </summary>
    public string Mobile { get; set; }

    /// <summary>
    /// Trust paramaters - the mobile is verified
    /// </summary>
    public bool MobileVerified { get; set; }

    /// <summary>
    /// A Generated Unique Identifier - to verify the mobile is active
    /// </summary>
    public string MobileVerificationCode { get; set; }

    /// <summary>
    /// A Locale String (culture for this user)
    /// </summary>
    public string Locale { get; set; } = string.Empty;

    /// <summary>
    /// The Language this user would like to use
    /// </summary>
    public string Language { get; set; } = string.Empty;

    /// <summary>
    /// The URL to the User's photo/avatar
    /// </summary>
    public string PictureUrl { get; set; } = string.Empty;

    /// <summary>
    /// The Blob base64 of the User's image/avatar
    /// </summary>
    public string ImageData { get; set; } = string.Empty;


    /// <summary>
    /// Platform-wide flags, separate from the per-organisation IsAdmin and IsOwner values in Orgs.
    /// </summary>
    public bool IsAlsalioAdmin { get; set; }

    public bool IsAlsalioOwner { get; set; }

    /// <summary>
    /// The Current Status of the Login
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public LoginStatus Status { get; set; }

    public string DefaultHome { get; set; } = string.Empty;

    public string LastOrg { get; set; } = string.Empty;

    public DateTime LastLogin { get; set; }

    public LoginInvitation Invitation { get; set; }

    public List<LoginOrgUser> Orgs { get; set; } = new();

    /// <summary>
    /// This is a value type, so a row read from Orgs is a copy, and changing the copy does not
    /// change the list.
    /// </summary>
    public struct LoginOrgUser
    {
        public string OrgCode { get; set; }

        public int OrgId { get; set; }

        public int UserId { get; set; }

        public string OrgName { get; set; }

        public string AllowedTenants { get; set; }

        public string OrgUserId { get; set; }

        public string OrgUserName { get; set; }

        public bool IsAdmin { get; set; }

        public bool IsOwner { get; set; }

        public bool IsSelectedOrg { get; set; }

        public UserRole SelectedRole { get; set; }

        public bool IsActive { get; set; }
    }

    /// <summary>
    /// Left at its default by the conversion operator below, so it stays empty unless the caller
    /// sets it.
    /// </summary>
    public struct LoginInvitation
    {
        public int OrgId { get; set; }
        public string Token { get; set; }
        public string Link { get; set; }
        public string OrgCode { get; set; }
    }

    /// <summary>
    /// Reads source.Users and each member's Org, so both must be loaded first or this throws or
    /// returns partial data. Language and ImageData are not copied and keep their empty defaults.
    /// </summary>
    public static explicit operator LoginDataDto(Entities.Login source)
    {
        return new LoginDataDto()
        {
            Email = source.Email,
            EmailVerified = source.EmailVerified,
            EmailVerificationCode = source.EmailVerificationCode,
            LoginId = source.LoginId,
            UserIdentifier = source.UserIdentifier,
            GivenName = source.GivenName,
            FamilyName = source.FamilyName,
            Name = source.Name,
            UserName = source.UserName,
            Mobile = source.Mobile,
            MobileVerified = source.MobileVerified,
            MobileVerificationCode = source.MobileVerificationCode,
            PictureUrl = source.PictureUrl,
            Locale = source.Locale,
            IsAlsalioAdmin = source.IsAlsalioAdmin,
            IsAlsalioOwner = source.IsAlsalioOwner,
            Status = source.Status,
            LastOrg = source.LastOrg,
            LastLogin = source.LastLogin,
            DefaultHome = source.DefaultHome ?? string.Empty,
            Orgs = source.Users.Select(us =>
                new LoginOrgUser
                {
                    OrgCode = us.Org.OrgCode,
                    OrgId = us.OrgId,
                    OrgUserId = us.OrgUserId,
                    OrgUserName = us.OrgUserName,
                    UserId = us.UserId,
                    IsAdmin = us.IsAdmin,
                    IsOwner = us.IsOwner,
                    OrgName = us.Org.OrgName,
                    IsSelectedOrg = true,
                    AllowedTenants = us.Org.AllowedTenants,
                    IsActive = us.IsActive
                }).ToList()
        };
    }
}
