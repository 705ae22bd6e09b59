/*
 * Keeps a list of data service providers, each tied to one org code or shared by every org, and
 * hands out DataService instances by org and name. RegisterDataService verifies each provider and
 * sets this register as its parent before storing it. Service prefers an org's own provider over a
 * shared one and writes the org code onto the result. OrgSecurityProvider decides whether the
 * current identity may read a resource for an account: it grants admins and owners outright, and
 * otherwise checks the requested account's Path against the accounts linked to the user.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using BraroLio.Common.Exceptions.DataServices;
using BraroLio.Common.Extensions;
using BraroLio.Portal.IdentityService;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Models.DataServices;
using BraroLio.Portal.Service.Security;

namespace BraroLio.Portal.Service.DataServices
{
    public class DataServiceRegister
    {
        private ICoreRepo _coreRepo;
        private IIdentityResolver _identityResolver;
        /// <summary>
        /// An empty string in Org marks a provider shared by all orgs; nothing stops one name being
        /// registered both shared and for a given org.
        /// </summary>
        private readonly List<(string Org, IDataServiceProvider provider)> _providers;

        public DataServiceRegister(IPortalDataProvider portDataProvider, ICoreRepo coreRepo,
            IIdentityResolver identityResolver)
        {
            _coreRepo = coreRepo;
            _identityResolver = identityResolver;
            _providers = new List<(string Org, IDataServiceProvider provider)>();
            PortDataProvider = portDataProvider;
        }

        public IPortalDataProvider PortDataProvider { get; }

        public void RegisterDataService(IDataServiceProvider dataServiceProvider, string Org = null)
        {
            dataServiceProvider.VerifyDataService();
            dataServiceProvider.Parent = this;
            // A null org is stored as an empty string so the lookups below treat the provider as
            // available to every org.
            if (Org == null) _providers.Add((string.Empty, dataServiceProvider));
            else _providers.Add((Org, dataServiceProvider));
        }

        public List<string> GetDataServices(string org)
        {
            // Names are lowercased before Distinct, so a shared and an org-specific provider with
            // the same name, in any casing, give one entry.
            return _providers
                .Where(x => x.Org == string.Empty || x.Org.Same(org))
                .Select(x => x.provider.Name.ToLower())
                .Distinct()
                .Order()
                .ToList();
        }

        public DataService Service(string org, string name)
        {
            // Org-specific matches sort as 1 and shared ones as 99, so an org's own provider wins;
            // First throws when no provider matches the org and name.
            DataService service = _providers.Where(x => (x.Org == string.Empty || x.Org.Same(org)) && x.provider.Name.Same(name))
                .OrderBy(x => x.Org == string.Empty ? 99 : 1).First().provider.DataService;
            service.OrgCode = org;
            return service;
        }

        public DataService Service(string org, string name, IEnumerable<KeyValuePair<string, StringValues>> query, List<string> accountNumbers = null)
        {
            var service = Service(org, name);
            service.SetParametersFromQuery(query, accountNumbers);
            return service;
        }

        public SecurityResponse OrgSecurityProvider(SecurityRequest request)
        {
            AlsalioSecurityService securityService = new AlsalioSecurityService(_coreRepo);
            var login = securityService.GetLogin(_identityResolver.Resolve());
            var org = securityService.GetOrg(login, request.OrgCode);
            var userInfo = securityService.GetUser(login, org);
            // An inactive user, or a login whose status isn't Active, is denied before any
            // resource or account checks.
            if (!userInfo.IsActive || login.Status != Model.Entities.LoginStatus.Active)
                return new SecurityResponse(false);
            if (userInfo.IsAdmin || userInfo.IsOwner) return new SecurityResponse(true);
            var resource = securityService.GetResource(request.Resource);
            securityService.ValidateResourceAccess(userInfo, resource, Model.Permission.Read);
            // These are the accounts linked directly to the user. Any account whose Path holds one
            // of these numbers as a segment counts as reachable below it.
            var targetAccountNumbers = _coreRepo.Accounts.Items
                .Include(n => n.UserAccounts)
                .Where(n => n.UserAccounts.Any(m => m.UserId == userInfo.UserId)).Select(n => n.AccountNumber).ToHashSet();
            // Path of the requested account within the requested org; it is null when no such
            // account exists, which leads to a denial below.
            string Path = _coreRepo.Accounts.Items
                .Include(n => n.Org)
                .Where(n => n.AccountNumber == request.Account && n.Org.OrgCode == request.OrgCode)
                .Select(n => n.Path).FirstOrDefault();

            // When an account list is sent, every listed account must be reachable from a linked
            // account and must carry a SiteCode.
            if (request.AccountList.Any())
            {
                // This runs one query per linked account. Every account whose Path holds that
                // number as a segment is gathered and then merged into a single set.
                var UAccounts =
                    targetAccountNumbers.Select(x => _coreRepo.Accounts.Items.Where(a => a.AccountNumber == x || a.Path.StartsWith(x + '/') || a.Path.Contains('/' + x + '/'))
                            .Select(z => new { AccountNumber = z.AccountNumber, CustomerId = z.CustomerId })
                            .ToList())
                        .SelectMany(z => z)
                        .GroupBy(z => z.CustomerId)
                        .ToDictionary(z => z.Key, t => t.Select(i => i.AccountNumber).ToHashSet());
                // Counts listed accounts that have a SiteCode; a list of 3 where one account has
                // none gives 2, which the count check below rejects.
                var SiteAccounts = _coreRepo.Accounts.Items.Where(a => request.AccountList.Any(x => x == a.AccountNumber) && !string.IsNullOrEmpty(a.SiteCode)).Select(x => x.SiteCode).ToList();
                // The grouping by customer is flattened away here; only the reachable account
                // numbers matter for the check.
                var userAccountNumbers =
                    UAccounts.SelectMany(x => x.Value)
                        .ToHashSet();
                if (!request.AccountList.All(x => userAccountNumbers.Contains(x)))
                    return new SecurityResponse(false);

                if(SiteAccounts.Count != request.AccountList.Count)
                    return new SecurityResponse(false , "Account List has Parent Accounts");
            }

            // Checked even after the account list passes, so the requested account must still
            // resolve to a Path.
            if (string.IsNullOrWhiteSpace(Path))
                return new SecurityResponse(false);

            // A linked number grants access only when it appears in the Path as a whole segment.
            if (Path.Split('/').Any(targetAccountNumbers.Contains)) return new SecurityResponse(true);

            // Reached when no Path segment matches; e.g. Path "10/25/31" with linked number "2" is
            // denied here, while linked "25" would have been granted above.
            return new SecurityResponse(false);
        }

        /// <summary>
        /// Grants every request without looking at it.
        /// </summary>
        public static SecurityResponse NoSecurityProvider(SecurityRequest request) => new SecurityResponse(true);
    }
}
