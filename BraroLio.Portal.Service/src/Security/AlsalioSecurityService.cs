/*
 * Resolves the caller's login, organisation, org user and resource, and decides whether a user may
 * act on a resource. GetLogin creates or refreshes the Login for an identity. GetOrg, GetUser and
 * GetResource then look up the rows a request needs, throwing access-denied or invalid-reference
 * exceptions when a row is missing. ValidateResourcePermission loads the user's unexpired group
 * grants once and passes them through a recursive walk up the resource's parent chain, throwing
 * when the combined permission lacks the requested flags. ValidateTenancy separately checks a
 * tenancy name against an organisation's allowed-tenant list, and every read and write goes
 * through the shared ICoreRepo.
 */
using Common.Enums;
using Common.Exceptions;
using Common.Models;
using Microsoft.EntityFrameworkCore;
using BraroLio.Common.Extensions;
using BraroLio.Common.Models;
using BraroLio.Portal.IdentityService;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Service.Security
{
    public class AlsalioSecurityService : ISecurityService
    {
        /// <summary>
        /// Shared repository used for every query and save in this class; the create paths call
        /// SaveChanges on it straight away.
        /// </summary>
        private ICoreRepo coreRepo;

        public AlsalioSecurityService(ICoreRepo coreRepo)
        {
            this.coreRepo = coreRepo;
        }


        /// <summary>
        /// Finds the Login whose UserIdentifier equals the identity's UniqueUserId, or creates one.
        /// An existing login gets only its empty fields filled, while its admin and owner flags are
        /// always synced from the identity.
        /// </summary>
        public Login GetLogin(IIdentity identity)
        {
            Login? login = coreRepo.Logins.Items.FirstOrDefault(lg => lg.UserIdentifier == identity.UniqueUserId);
            if (login == null)
            {
                login = new Login
                {
                    Email = identity.Email,
                    EmailVerified = identity.EmailVerified,
                    UserName = SecurityHelper.GetUserName(identity.UserName, identity.Name, identity.GivenName, identity.FamilyName, identity.Email,identity.UniqueUserId),
                    UserIdentifier = identity.UniqueUserId,
                    IsAlsalioAdmin = identity.IsAlsalioAdmin,
                    IsAlsalioOwner = identity.IsAlsalioOwner,
                    PictureUrl = identity.PictureUrl?.AbsoluteUri ?? string.Empty,
                    Mobile = identity.Mobile,
                    MobileVerified = identity.MobileVerified,
                    Status = LoginStatus.Pending,
                    GivenName = SecurityHelper.GetGivenName(identity.Name, identity.GivenName),
                    FamilyName = SecurityHelper.GetFamilyName(identity.Name, identity.FamilyName, identity.Email),
                    Name = SecurityHelper.GetName(identity.Name, identity.GivenName, identity.FamilyName),
                    Locale = identity.Locale,
                    LastLogin = DateTime.UtcNow,
                };
                // Resolves user-name clashes in stages: first the email, if there is one, then
                // "<family><counter>". For example, with "Smith" taken and no email, the loop
                // tries "Smith001", then "Smith002", and so on. A blank family name gives
                // "user001".
                bool exists=coreRepo.Logins.Items.Any(lg => lg.UserName == login.UserName);
                if (exists)
                {
                    if (!string.IsNullOrEmpty(login.Email))
                    {
                        login.UserName = login.Email;
                        // If the email is free, exists becomes false and the numbered loop below
                        // never runs. With an empty email, exists stays true and the loop always
                        // runs.
                        exists = coreRepo.Logins.Items.Any(lg => lg.UserName == login.UserName);
                    }
                    int i = 0;
                    while(exists)
                    {
                        i++;
                        string family = string.IsNullOrWhiteSpace(login.FamilyName) ? "user" : login.FamilyName.Trim();
                        // The counter is formatted to three digits, so 7 becomes "007". Past 999
                        // it simply grows wider, for example "Smith1000".
                        login.UserName = $"{family}{i:000}";
                        exists = coreRepo.Logins.Items.Any(lg => lg.UserName == login.UserName);
                    }
                    
                }
                // A new platform admin starts Active and gets an owner-and-admin User row in every
                // organisation that already exists.
                if (identity.IsAlsalioAdmin)
                {
                    login.Status = LoginStatus.Active;
                    var orgs= coreRepo.Orgs.Items.Select(n=>n.OrgId).ToList();
                    foreach(int orgId in orgs)
                    {
                        User user = new User
                        {
                            IsOwner= true,
                            IsAdmin = true,
                            Login = login,
                            OrgId = orgId,
                            OrgUserName = login.UserName,
                            OrgUserId = login.UserIdentifier,
                            IsActive = true,
                        };
                        coreRepo.Users.Add(user);
                    }
                }
                coreRepo.Logins.Add(login);
                coreRepo.SaveChanges();

            }
            else
            {
                // Admin and owner flags always follow the identity, so a revoked admin loses the
                // flag on their next call here.
                if(login.IsAlsalioAdmin != identity.IsAlsalioAdmin || login.IsAlsalioOwner != identity.IsAlsalioOwner)
                {
                    login.IsAlsalioAdmin = identity.IsAlsalioAdmin;
                    login.IsAlsalioOwner = identity.IsAlsalioOwner;
                }
                // Each block below copies an identity value only into a field that is still empty,
                // so values already stored are never overwritten.
                if(string.IsNullOrWhiteSpace(login.UserName) && !string.IsNullOrWhiteSpace(identity.UserName))
                {
                    var userNameTaken = coreRepo.Logins.Items.Any(x => x.UserName == identity.UserName);
                    if (!userNameTaken)
                    {
                        login.UserName = identity.UserName;
                    }
                }
                if (string.IsNullOrEmpty(login.PictureUrl) && identity.PictureUrl != null)
                {
                    login.PictureUrl = identity.PictureUrl.AbsoluteUri;
                }
                if(string.IsNullOrEmpty(login.Name) && !string.IsNullOrEmpty(identity.Name))
                {
                    login.Name = identity.Name;
                }
                if(string.IsNullOrEmpty(login.FamilyName) && !string.IsNullOrEmpty(identity.FamilyName))
                {
                    login.FamilyName = identity.FamilyName;
                    // The given name is filled only together with a missing family name. A login
                    // with a family name but no given name keeps its blank given name.
                    if(string.IsNullOrEmpty(login.GivenName) && !string.IsNullOrEmpty(identity.GivenName))
                    {
                        login.GivenName = identity.GivenName;
                    }
                }
                if(login.IsAlsalioAdmin && login.Status != LoginStatus.Active)
                {
                    login.Status= LoginStatus.Active;
                }
                if(string.IsNullOrEmpty(login.Email) && !string.IsNullOrEmpty(identity.Email))
                {
                    login.Email = identity.Email;
                    login.EmailVerified = identity.EmailVerified;
                }
                // Throttles LastLogin writes to at most one per hour. For example, a stored 09:00
                // stays unchanged at 09:30 but becomes the current time at 10:05.
                if (login.LastLogin < DateTime.UtcNow.AddHours(-1))
                {
                    login.LastLogin= DateTime.UtcNow;
                }
                if(string.IsNullOrEmpty(login.Locale) && !string.IsNullOrEmpty(identity.Locale))
                {
                    login.Locale = identity.Locale;
                }
                coreRepo.SaveChanges();
            }
            return login;  
        }

        /// <summary>
        /// Reads without tracking, so the returned Org is detached from the context. An unknown
        /// code raises an access-denied exception with reason OrganisationNotFound.
        /// </summary>
        public Org GetOrg(Login login, string orgCode)
        {
            Org? org = coreRepo.Orgs.Items.AsNoTracking().Where(o => o.OrgCode == orgCode).FirstOrDefault();
            if (org == null)
            {
                throw new AlsalioAccessDeniedException(eAccessDeniedReason.OrganisationNotFound, new ExceptionContext());
            }
            return org;
        }
        /// <summary>
        /// The name is trimmed and lower-cased before the equality lookup, so " Orders " is
        /// searched as "orders". A miss throws AlsalioInvalidReferenceException rather than an
        /// access-denied exception.
        /// </summary>
        public Resource GetResource(string name)
        {
            name = name.Trim().ToLower();
            Resource? resource = coreRepo.Resources.Items.Where(o => o.ResourceName == name).FirstOrDefault();
            if (resource == null)
            {
                throw new AlsalioInvalidReferenceException(name, new ExceptionContext());
            }
            return resource;
        }

        /// <summary>
        /// Only platform admins or owners may enter the core portal organisation. Elsewhere, a
        /// login with no User row in the organisation is rejected unless it is a platform admin.
        /// </summary>
        public UserItemDto GetUser(Login login, Org org)
        {
            if (org.IsPortalCore && (!login.IsAlsalioAdmin && !login.IsAlsalioOwner))
            {
                throw new AlsalioAccessDeniedException(eAccessDeniedReason.OrganisationSecurityBreach, new ExceptionContext());
            }
            UserItemDto? user = UserItemDto.Select(coreRepo.Users.Items).FirstOrDefault(u => u.LoginId == login.LoginId && u.OrgId == org.OrgId);
            if (user == null && login.IsAlsalioAdmin)
            {
                // This auto-created row is admin but not owner, unlike the rows GetLogin creates
                // for new admins. After the save it is re-read through the DTO projection so that
                // the caller receives the same shape as the normal path.
                User entity = new User
                {
                    IsAdmin = true,
                    IsActive = true,
                    LoginId = login.LoginId,
                    OrgId = org.OrgId,
                    OrgUserName = login.UserName,
                    OrgUserId = login.UserIdentifier,
                };
                coreRepo.Users.Add(entity);
                coreRepo.SaveChanges();
                user = UserItemDto.Select(coreRepo.Users.Items).FirstOrDefault(u => u.LoginId == login.LoginId && u.OrgId == org.OrgId);
            }

            // A platform owner who is not an admin and has no User row in the organisation also
            // ends up here.
            if (user == null)
            {
                throw new AlsalioAccessDeniedException(eAccessDeniedReason.OrganisationNotFound, new ExceptionContext());
            }
            return user!;
        }

        public void ValidateResourceAccess(User user, Resource resource, Permission requestPermission, Dictionary<string, string> instances = null)
        {
            // Converts the entity to the DTO through a cast and then uses the same permission
            // check as the DTO overload.
            UserItemDto userItemDto = (UserItemDto)user;
            ValidateResourcePermission(userItemDto, resource, requestPermission, instances);

        }

        /// <summary>
        /// Turns an access-denied result into false. An unknown resource name still throws, because
        /// GetResource raises AlsalioInvalidReferenceException, which this catch does not handle.
        /// </summary>
        public bool HasAccess(UserItemDto user, string resourceName, Permission requestPermission)
        {
            try
            {
                Resource resource = GetResource(resourceName);
                ValidateResourcePermission(user, resource, requestPermission);
                return true;
            }catch(AlsalioAccessDeniedException)
            {
                return false;
            } 
        }
        public void ValidateResourceAccess(UserItemDto user, Resource resource, Permission requestPermission, Dictionary<string, string> instances = null)
        {
            ValidateResourcePermission(user, resource, requestPermission, instances);

        }

        public void ValidateResourceAccess(User user, Resource resource, Permission requestPermission)
        {
            UserItemDto userItemDto = (UserItemDto)user;
            ValidateResourcePermission(userItemDto, resource, requestPermission);

        }

        /// <summary>
        /// Throws when access is refused and otherwise returns the trace tree. The tree is null
        /// unless insights is true, so every node call is null-conditional.
        /// </summary>
        public LoggingNode? ValidateResourcePermission(UserItemDto userItemDto, Resource resource, Permission requestPermission, Dictionary<string, string>? instances = null, bool insights = false)
        {
            LoggingNode? node = null;
            if (insights)
            {
                node = new LoggingNode("Resource Access");
                node.AddNode("**** Validate Resource Access ****");
                node.AddNode($"Resource:{resource.ResourceName}({resource.ResourceId})");
                node.AddNode($"User:{userItemDto.OrgUserName}({userItemDto.UserId}) IsAdmin:{userItemDto.IsAdmin} IsOwner:{userItemDto.IsOwner}");
                node.AddNode($"\nStarted At: {DateTime.Now}");
            }
            // Admin users pass immediately, without any grant lookup.
            if (userItemDto.IsAdmin)
            {
                node?.AddNode($"{"Granted".AsAnsiGreenNode()} -  Admin user");
                return node;
            }
            var resnode = node?.AddNode($"{"Resource Permission------>".AsAnsiYellowNode()}");
            // Loads every grant that reaches the user through group memberships, keeping only
            // grants with a resource and a future expiry. The list is loaded once and reused at
            // every parent level of the recursion.
            List<Grant> grants = coreRepo.Users.Items.Include(us => us.Memberships).ThenInclude(mem => mem.Group).ThenInclude(grp => grp.Grants).ThenInclude(grnt => grnt.Resource).Where(us => us.UserId == userItemDto.UserId).SelectMany(usr => usr.Memberships).SelectMany(x => x.Group.Grants).Where(grnt => grnt.Resource != null && grnt.ExpiresDateTimeUtc > DateTime.UtcNow).ToList();
            Permission res = GetResourcePermission(resource, requestPermission, resnode, grants);
            // HasFlag requires every requested bit. A request of None passes, because
            // GetResourcePermission returns None and HasFlag(0) is always true.
            if (!res.HasFlag(requestPermission))
            {
                // This throw carries no reason, unlike the organisation checks.
                throw new AlsalioAccessDeniedException(); 
            }
            return node;
        }
        /// <summary>
        /// Combines this resource's grants with the result inherited from its parent as (parent
        /// &amp; ~denied) | granted. For example, if the parent yields A|B, a deny grant here has B
        /// and an allow grant has C, the result is A|C. A deny therefore masks only inherited bits;
        /// an allow at the same level still wins.
        /// </summary>
        private Permission GetResourcePermission(Resource resource, Permission reqPermission, LoggingNode? node, List<Grant> grants)
        {
            node?.AddNode($"{"Resource".AsAnsiYellowNode()} - {resource?.ResourceName}({resource?.ResourceId})");
            node?.AddNode($"{"Permission Request".AsAnsiYellowNode()} - {reqPermission}");
            if (resource == null)
            {
                node?.AddNode("Null Resouce".AsAnsiErrorNode());
                return Permission.None;
            }
            if (reqPermission == Permission.None)
            {
                node?.AddNode("Granted - None requested".AsAnsiGreenNode());
                return Permission.None;
            }
            List<Grant> resourceGrants = grants.Where(n => n.ResourceId == resource.ResourceId).ToList();
            Permission denied = Permission.None;
            foreach (Grant grant in resourceGrants.Where(x => x.Deny))
            {
                denied |= grant.Permission;
            }
            // A non-deny grant marked Clear stops inheritance, so only this level's allow grants
            // count.
            bool clear = resourceGrants.Any(x => x.Clear && !x.Deny);
            Permission granted = Permission.None;
            foreach (Grant grant in resourceGrants.Where(x => !x.Deny))
            {
                granted |= grant.Permission;
            }
            Permission grandParPermission = Permission.None;
            if (!clear)
            {
                if (resource.ParentResourceId.HasValue)
                {
                    var parNode = node?.AddNode($"parent Level ---->");
                    // Uses the loaded navigation when present, otherwise queries the parent by id.
                    // The recursion continues until a resource has no ParentResourceId or a Clear
                    // grant is met.
                    Resource? parRes = resource.ParentResource ?? coreRepo.Resources.Items.FirstOrDefault(x => x.ResourceId == resource.ParentResourceId);
                    grandParPermission = GetResourcePermission(parRes!, reqPermission, parNode, grants);
                }
                
            }
            return (grandParPermission & ~denied) | granted;
        }

        /// <summary>
        /// Owners receive the full request at once. For anyone else, the result is the request
        /// intersected with the result from the parent chain, evaluated recursively up to the root.
        /// </summary>
        private Permission GetOwnershipPermission(User user, Resource resource, Permission reqPermission, Dictionary<string, string> instances, LoggingNode? node)
        {
            node?.AddNode($"Resource: {resource?.ResourceName}({resource?.ResourceId})");
            node?.AddNode($"Requested Permission: {reqPermission}");
            node?.AddNode($"IsOwner: {user.IsOwner}");
            Permission parPermission = Permission.None;
            if (resource == null)
            {
                node?.AddNode($"{"Denied".AsAnsiErrorNode()} - Null Resource");
                return Permission.None;
            }
            if (user.IsOwner)
            {
                node?.AddNode($"{"Granted".AsAnsiGreenNode()}- Owner ");
                return reqPermission;
            }
            if (resource.ParentResourceId.HasValue)
            {
                var resnode = node?.AddNode("Parent Resource --->");
                Resource? parRes = resource.ParentResource ?? coreRepo.Resources.Items.FirstOrDefault(x => x.ResourceId == resource.ParentResourceId);
                parPermission = GetOwnershipPermission(user, parRes!, reqPermission, instances, resnode);

            }
            return reqPermission & (resource.ParentResourceId.HasValue ? parPermission : reqPermission);
        }

        private Permission GetOwnershipInstancePermission(User user, Resource resource, Permission reqPermission, LoggingNode? node)
        {
            node?.AddNode($"Resource: {resource?.ResourceName}({resource?.ResourceId})");
            node?.AddNode($"Requested Permission: {reqPermission}");
            Permission ownPermission = Permission.None;
            Permission inssPermission = Permission.None;
            if ((ownPermission & reqPermission) >= reqPermission)
            {
                node?.AddNode($"{"Granted".AsAnsiGreenNode()} - with instance permission {ownPermission}");
                return ownPermission;
            }
            return ownPermission | inssPermission;
        }



        public void ValidateTenancy(string tenancy, string orgCode)
        {
            // A missing tenancy or organisation code is rejected with the same
            // OrganisationNotFound reason as an unknown organisation.
            if (string.IsNullOrEmpty(tenancy) || string.IsNullOrEmpty(orgCode))
            {
                throw new AlsalioAccessDeniedException(eAccessDeniedReason.OrganisationNotFound, new ExceptionContext());

            }
            // Tenancy is compared case-insensitively and trimmed; "alsalio" and "localhost" pass for
            // any organisation code.
            tenancy= tenancy.Trim().ToLower();
            if("alsalio"== tenancy)
            {
                return;
            }
            if ("localhost" == tenancy)
            {
                return;
            }
            Org? org = coreRepo.Orgs.Items.FirstOrDefault(org => org.OrgCode == orgCode);
            if (org == null)
            {
                throw new AlsalioAccessDeniedException(eAccessDeniedReason.OrganisationNotFound, new ExceptionContext());
            }
            // An organisation with no allowed-tenant list accepts any tenancy.
            if (string.IsNullOrEmpty(org.AllowedTenants))
            {
                return;
            }
            // A list made only of commas, such as ",,", splits to nothing and is rejected rather
            // than treated as open.
            var tenants = org.AllowedTenants.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (tenants.Length == 0)
            {
                throw new AlsalioAccessDeniedException(eAccessDeniedReason.OrganisationNotFound, new ExceptionContext());
            }
            // Each entry is trimmed and lower-cased before comparison, so "Acme , Beta" accepts
            // the tenancy "beta". The organisation code itself is matched exactly.
            if (!tenants.Any(tn => tn.Trim().ToLower()== tenancy))
            {
                throw new AlsalioAccessDeniedException(eAccessDeniedReason.OrganisationNotFound, new ExceptionContext());
            }



        }
    }
}
