/*
 * Flattens a User entity and its related login, org, customer, account, membership and grant
 * records into one DTO, through an explicit conversion operator. Identity fields come from
 * User.Login and org fields from User.Org. The lists of orgs, customers with their accounts, and
 * groups with their resource grants are built from the entity's navigation collections. Those
 * collections and their nested references must already be loaded and non-null when the cast runs.
 */
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Model.Interface;

public class UserDataDto 
{
    /// <summary>
    /// The conversion operator never sets this, so a converted user always has false.
    /// </summary>
    public bool InvalidUser { get; set; } = false;
    public int UserId { get; set; }
    public int OrgId { get; set; }
    public string OrgCode { get; set; }=string.Empty;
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
    public bool IsSystemAdmin { get; set; }
    public bool IsOwner { get; set; }
    public LoginStatus Status { get; set; }
    public string Email { get; set; } = string.Empty;
    /// <summary>
    /// Has no initializer, unlike the other strings, so it is null on a new instance until
    /// assigned.
    /// </summary>
    public string Mobile { get; set; }
    public DateTime LastLogin { get; set; }
    public bool IsActive { get; set; }
    public string PictureUrl { get; set; } = string.Empty;
    public string Locale { get; set; } = string.Empty;
    /// <summary>
    /// The operator leaves Language and ImageData at their empty-string defaults.
    /// </summary>
    public string Language { get; set; } = string.Empty;
    public string UserIdentifier { get; set; } = string.Empty;
    public string ImageData { get; set; } = string.Empty;
    public string DefaultHome { get; set; } = string.Empty;
    public string AllowedTenants { get; set; } = string.Empty;
    /// <summary>
    /// The four lists have no initializer and are null on a new UserDataDto. The operator replaces
    /// them with lists.
    /// </summary>
    public List<UserOrgItem> Orgs { get; set; }
    public List<UserGroupItem> Groups { get; set; }
    public List<UserInstanceItem> Instances { get; set; }
    public List<CustomerItem> Customers { get; set; }

    public class UserOrgItem
    {
        public int OrgId { get; set; }
        public string OrgCode { get; set; } = string.Empty;
        public string OrgName { get; set; } = string.Empty;
        public string AllowedTenants { get; set; } = string.Empty;

    }
    public class UserInstanceItem
    {
        /// <summary>
        /// OwenshipId is spelled this way, and serialized or mapped names must use the same
        /// spelling.
        /// </summary>
        public int OwenshipId { get; set; }
        public int InstanceId { get; set; }
        public string InstanceName { get; set; } = string.Empty;
        public string InstanceResourceName { get; set; } = string.Empty;
        public Permission Permission { get; set; }
    }
    public class CustomerItem
    {
        public int CustomerId { get; set; }
        public string CustomerName { get; set; } = string.Empty;
        public string CustomerCode { get; set; } = string.Empty;
        public int OrgId { get; set; }
        public int? ExternalIntIdRef { get; set; }
        public List<AccountItemDto> Accounts { get; set; } = new();
        /// <summary>
        /// Returns the code, so string formatting of a CustomerItem shows CustomerCode.
        /// </summary>
        public override string ToString()
        {
            return CustomerCode;
        }
    }
    public class UserGroupItem
    {
        public int GroupId { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public int MembershipId { get; set; }
        public GroupTypeEnum? GroupType { get; set; }
        public List<UserGroupResources> Resources { get; set; } = new();
    }

    /// <summary>
    /// Deny and Clear are copied from the grant unchanged. Nothing here combines them with
    /// Permission.
    /// </summary>
    public class UserGroupResources
    {
        public int GrantId { get; set; }
        public int ResourceId { get; set; }
        public string ResourceName { get; set; } = string.Empty;
        public Permission Permission { get; set; }
        public bool Clear { get; set; }
        public bool Deny { get; set; }
    }

    /// <summary>
    /// Used as (UserDataDto)user, because the conversion is explicit. A null v, or a null Org,
    /// Login, collection or nested Customer, Group or Resource, throws a NullReferenceException.
    /// </summary>
    public static explicit operator UserDataDto(User v)
    {
        // IsSystemAdmin comes from Login.IsAlsalioAdmin, not from the User row. Instances starts
        // empty, and nothing later in the operator adds to it.
        var res = new UserDataDto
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
            IsSystemAdmin = v.Login.IsAlsalioAdmin,
            IsOwner = v.IsOwner,
            Email = v.Login.Email,
            Mobile = v.Login.Mobile,
            LastLogin = v.Login.LastLogin,
            PictureUrl = v.Login.PictureUrl,
            Status = v.Login.Status,
            Locale = v.Login.Locale,
            UserIdentifier = v.Login.UserIdentifier,
            Orgs = new(),
            Groups = new(),
            Instances = new(),
            Customers = new(),
            AllowedTenants = v.Org.AllowedTenants,
            IsActive = v.IsActive,
            DefaultHome = v.Login.DefaultHome
        };
        // Lists every active User row of the same login, which includes v itself if v is active.
        // For example, a login with users in org 3 (active) and org 7 (inactive) gives one entry,
        // OrgId 3.
        res.Orgs = v.Login.Users.Where(x => x.IsActive).Select(x => new UserOrgItem
        {
            OrgId = x.OrgId,
            OrgCode = x.Org.OrgCode,
            AllowedTenants = x.Org.AllowedTenants,
            OrgName = x.Org.OrgName
        }).ToList();
        // Only customers marked Active are kept.
        res.Customers = v.UserCustomers.Where(x => x.Customer.Active).Select(x =>new CustomerItem
        {
            CustomerId = x.CustomerId,
            CustomerName = x.Customer.CustomerName,
            CustomerCode = x.Customer.CustomerCode,
            OrgId = x.Customer.OrgId,
            ExternalIntIdRef = x.Customer.ExternalIntIdRef

        }).ToList();
        foreach(var item in res.Customers)
        {
            // For each kept customer, takes the user's links whose Account is non-null, active and
            // belongs to that customer. An account whose customer was dropped as inactive
            // therefore appears nowhere. Each customer scans all of UserAccounts.
            item.Accounts = v.UserAccounts.Where(n => n.Account != null && n.Account.Active && n.Account.CustomerId == item.CustomerId)
                .Select(n => new AccountItemDto
                {
                    UserAccountId = n.UserrAccountId,
                    AccountId = n.AccountId,
                    AccountNumber = n.Account.AccountNumber,
                    AccountName = n.Account.AccountName
                }).ToList();
        }
            
        // Unlike orgs and customers, memberships and grants are not filtered by any active flag. A
        // null group description becomes an empty string.
        foreach (var m in v.Memberships)
        {
            var g = m.Group;
            var ug = new UserGroupItem
            {
                Description = g.Description??string.Empty,
                GroupId = g.GroupId,
                Name = g.GroupName,
                GroupType=g.GroupTypeId,
                MembershipId = m.MembershipId,
                Resources = new()
            };
            
            // The group is added before its grants are filled. This works because ug is a
            // reference, so the grants added later appear in res.Groups.
            res.Groups.Add(ug);
            foreach (var item in g.Grants)
            {
                var ugr = new UserGroupResources
                {
                    GrantId = item.GrantId,
                    ResourceId = item.ResourceId,
                    ResourceName = item.Resource.ResourceName,
                    Permission = item.Permission,
                    Clear = item.Clear,
                    Deny = item.Deny
                };
                ug.Resources.Add(ugr);
            }

        }

        return res;
    }
}
