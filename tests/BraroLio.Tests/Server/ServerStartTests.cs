using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Service;
using BraroLio.Stubs.SignIn;

namespace BraroLio.Tests.Server;

/// <summary>
/// The start as joined: the sign-in stand-in signs the token, the real server (on a PostgreSQL database
/// of its own, made at start and dropped after; ./start.sh --db brings PostgreSQL up) validates it
/// against the stand-in's keys and answers through 011.
/// </summary>
public class ServerStartTests : IClassFixture<ServerStartTests.Apps>
{
    private const string Authority = "http://signin.test/";

    public class Apps : IDisposable
    {
        public WebApplicationFactory<BraroLio.Stubs.SignIn.Program> SignIn { get; }
        public WebApplicationFactory<global::Program> Portal { get; }

        public Apps()
        {
            SignIn = new WebApplicationFactory<BraroLio.Stubs.SignIn.Program>().WithWebHostBuilder(b =>
                b.UseSetting("SignIn:KeyFile", Path.Combine(Path.GetTempPath(), $"signin-test-{Guid.NewGuid():N}.pem")));
            Portal = new WebApplicationFactory<global::Program>().WithWebHostBuilder(b =>
            {
                b.UseSetting("Auth0:Authority", Authority);
                b.UseSetting("ConnectionStrings:Core",
                    $"Host=127.0.0.1;Port=5432;Database=brarolio_test_{Guid.NewGuid():N};Username=brarolio;Password=brarolio");
                b.ConfigureTestServices(services =>
                    services.Configure<JwtBearerOptions>(JwtBearerDefaults.AuthenticationScheme,
                        o => o.BackchannelHttpHandler = SignIn.Server.CreateHandler()));
            });
        }

        public void Dispose()
        {
            using (var scope = Portal.Services.CreateScope())
                scope.ServiceProvider.GetRequiredService<CoreRepo>().Database.EnsureDeleted();
            Portal.Dispose();
            SignIn.Dispose();
        }
    }

    private readonly Apps _apps;

    public ServerStartTests(Apps apps) => _apps = apps;

    [Fact]
    public async Task SignedRequestToMeAnswersTheLoginCreatedForTheIdentity()
    {
        var email = $"ann.{Guid.NewGuid():N}@example.com";
        var token = _apps.SignIn.Services.GetRequiredService<TokenIssuer>()
            .AccessToken(Authority, "brarolio-portal-api", "brarolio-portal-client", "openid", new SignInUser(email, "Ann Lee"), TimeSpan.FromMinutes(5));
        var client = _apps.Portal.CreateClient();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

        var me = await client.GetFromJsonAsync<LoginDataDto>("api/me");

        using var scope = _apps.Portal.Services.CreateScope();
        var login = await scope.ServiceProvider.GetRequiredService<ICoreRepo>().Logins.Items
            .SingleAsync(x => x.UserIdentifier == TokenIssuer.Subject(email));
        Assert.Equal(login.LoginId, me!.LoginId);
        Assert.Equal(email, me.Email);
        Assert.Equal("Ann", me.GivenName);
    }

    [Fact]
    public async Task UnsignedRequestToProtectedRouteIsRefused()
    {
        var response = await _apps.Portal.CreateClient().GetAsync("api/me");

        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
    }
}
