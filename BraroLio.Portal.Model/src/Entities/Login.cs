/*
 * A sign-in identity: names, email and mobile with their verification codes and send times, admin
 * and owner flags, status, last login and last org. It links to that identity's User rows and to
 * the purchase contracts it created or last updated.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Entities;

[CoreEntity]
public class Login
{

    public int LoginId { get; set; }

    public string UserIdentifier { get; set; } = string.Empty;

    public string GivenName { get; set; } = string.Empty;

    public string FamilyName { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public string UserName { get; set; } = string.Empty;

    public string Email { get; set; } = string.Empty;

    public bool EmailVerified { get; set; }

    /// <summary>
    /// EmailVerificationCode, Mobile and MobileVerificationCode have no initializer, unlike the
    /// other strings here, so they are null until assigned.
    /// </summary>
    public string EmailVerificationCode { get; set; }

    public DateTime? EmailVerificationSent { get; set; }

    public string Mobile { get; set; }

    public bool MobileVerified { get; set; }

    public DateTime? MobileVerificationSent { get; set; }

    public string MobileVerificationCode { get; set; }

    public bool IsAlsalioAdmin { get; set; }

    public bool IsAlsalioOwner { get; set; }

    public string PictureUrl { get; set; } = string.Empty;

    public string Locale { get; set; } = string.Empty;

    public LoginStatus Status { get; set; }

    public DateTime LastLogin { get; set; }

    public string LastOrg { get; set; } = string.Empty;

    public List<User> Users { get; set; } = new List<User>();

    public string DefaultHome { get; set; } = string.Empty;
    
    
    /// <summary>
    /// InverseProperty ties this collection to PurchaseContract.CreatedByLogin and the next one to
    /// UpdatedByLogin. Without it, two collections of the same type would not be matched to their
    /// two references.
    /// </summary>
    [InverseProperty("CreatedByLogin")]
    public virtual ICollection<PurchaseContract> CreatedPurchaseContracts { get; set; } = new List<PurchaseContract>();

    [InverseProperty("UpdatedByLogin")]
    public virtual ICollection<PurchaseContract> UpdatedPurchaseContracts { get; set; } = new List<PurchaseContract>();
}
