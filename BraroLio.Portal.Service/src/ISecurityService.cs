/*
 * Declares how a caller works out who is acting and checks their rights: an identity yields a
 * Login, the Login and an org code yield an Org, and both together yield the user; named resources
 * are then checked against a requested Permission.
 */
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.IdentityService;
using BraroLio.Portal.Model.Interface;
using System.Collections.Generic;
using BraroLio.Common.Models;

namespace BraroLio.Portal.Service
{
    public interface ISecurityService
    {
        Login GetLogin(IIdentity identity);
        Org GetOrg(Login login, string orgCode);
        UserItemDto GetUser(Login login, Org org);
        Resource GetResource(string name);

        void ValidateTenancy( string tenancy , string orgCode );
        void ValidateResourceAccess( User user, Resource resource, Permission requestPermission, Dictionary<string, string>? instances = null);
        void ValidateResourceAccess( UserItemDto user, Resource resource, Permission requestPermission, Dictionary<string, string>? instances = null);
        /// <summary>
        /// A three-argument call with a User binds here, since C# prefers the overload that needs
        /// no default values over the one above.
        /// </summary>
        void ValidateResourceAccess( User user, Resource resource, Permission requestPermission);

        LoggingNode ValidateResourcePermission( UserItemDto userItemDto, Resource resource,
            Permission requestPermission, Dictionary<string, string>? instances = null, bool insights = false);

    }
}
