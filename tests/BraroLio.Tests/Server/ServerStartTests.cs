/*
 * Boots the joined server through the shared PortalApp fixture and checks both sides of sign-in. A
 * client carrying a token for a fresh identity gets its own login back from api/me, and a bare
 * client is turned away with 401.
 */
using System.Net;
using System.Net.Http.Json;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Interface;
using BraroLio.Stubs.SignIn;

namespace BraroLio.Tests.Server;

/// <summary>
/// The start as joined (<see cref="PortalApp"/>): a signed-in request reaches Portal.Service, an unsigned one is refused.
/// </summary>
public class ServerStartTests(PortalApp app) : IClassFixture<PortalApp>
{
    [Fact]
    public async Task SignedRequestToMeAnswersTheLoginCreatedForTheIdentity()
    {
        // A new Guid per run keeps the email unique across tests that share the fixture, and so
        // also the login created for it.
        var email = $"ann.{Guid.NewGuid():N}@example.com";
        var client = app.Client(email, "Ann Lee");

        var me = await client.GetFromJsonAsync<LoginDataDto>("api/me");

        var login = await app.Db(repo => repo.Logins.Items.SingleAsync(x => x.UserIdentifier == TokenIssuer.Subject(email)));
        Assert.Equal(login.LoginId, me!.LoginId);
        Assert.Equal(email, me.Email);
        Assert.Equal("Ann", me.GivenName);
    }

    [Fact]
    public async Task UnsignedRequestToProtectedRouteIsRefused()
    {
        var response = await app.Portal.CreateClient().GetAsync("api/me");

        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
    }
}
