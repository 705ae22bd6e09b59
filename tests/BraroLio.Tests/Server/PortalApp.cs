using System.Net.Http.Headers;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using BraroLio.Portal.Service;
using BraroLio.Stubs.SignIn;
using Npgsql;

namespace BraroLio.Tests.Server;

/// <summary>
/// The start as joined, for the server tests: the sign-in stand-in signs the token, the real server (on a
/// PostgreSQL database of its own, made at start and dropped after; ./start.sh --db brings PostgreSQL up)
/// validates it against the stand-in's keys and answers through Portal.Service. Only <see cref="AdminEmail"/> signs in
/// with the AlsalioAdmin role (on a fresh database: the demo org's owner).
/// </summary>
public class PortalApp : IDisposable
{
    public const string Authority = "http://signin.test/";
    public const string AdminEmail = "admin@example.com";

    public WebApplicationFactory<BraroLio.Stubs.SignIn.Program> SignIn { get; }
    public WebApplicationFactory<global::Program> Portal { get; }

    private readonly string _database = $"brarolio_test_{Guid.NewGuid():N}";

    public PortalApp()
    {
        SignIn = new WebApplicationFactory<BraroLio.Stubs.SignIn.Program>().WithWebHostBuilder(b =>
        {
            b.UseSetting("SignIn:KeyFile", Path.Combine(Path.GetTempPath(), $"signin-test-{Guid.NewGuid():N}.pem"));
            b.UseSetting("SignIn:AdminEmails", AdminEmail);
        });
        Portal = new WebApplicationFactory<global::Program>().WithWebHostBuilder(b =>
        {
            b.UseSetting("Auth0:Authority", Authority);
            b.UseSetting("ConnectionStrings:Core",
                $"Host=127.0.0.1;Port=5432;Database={_database};Username=brarolio;Password=brarolio");
            b.UseSetting("Storage:RootPath", Path.Combine(Path.GetTempPath(), $"storage-test-{Guid.NewGuid():N}"));
            b.UseSetting("Messaging:Folder", Path.Combine(Path.GetTempPath(), $"messages-test-{Guid.NewGuid():N}"));
            b.UseSetting("CoreMarket:TradesFile", Path.Combine(Path.GetTempPath(), $"trades-test-{Guid.NewGuid():N}.json"));
            b.ConfigureTestServices(services =>
                services.Configure<JwtBearerOptions>(JwtBearerDefaults.AuthenticationScheme,
                    o => o.BackchannelHttpHandler = SignIn.Server.CreateHandler()));
        });
    }

    /// <summary>The access token the stand-in signs for the e-mail.</summary>
    public string Token(string email, string name) =>
        SignIn.Services.GetRequiredService<TokenIssuer>()
            .AccessToken(Authority, "brarolio-portal-api", "brarolio-portal-client", "openid", new SignInUser(email, name), TimeSpan.FromMinutes(5));

    /// <summary>A client of the server signed in as the e-mail.</summary>
    public HttpClient Client(string email, string name)
    {
        var client = Portal.CreateClient();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Token(email, name));
        return client;
    }

    /// <summary>A client signed in as the portal admin.</summary>
    public HttpClient Admin() => Client(AdminEmail, "Ada Admin");

    /// <summary>Runs work on the server's own database context (rows from outside the portal, checks).</summary>
    public async Task<T> Db<T>(Func<CoreRepo, Task<T>> work)
    {
        using var scope = Portal.Services.CreateScope();
        return await work(scope.ServiceProvider.GetRequiredService<CoreRepo>());
    }

    public void Dispose()
    {
        Portal.Dispose();
        SignIn.Dispose();
        // Dropped once the server and its background services are gone; FORCE ends connections still open.
        using var db = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Database=postgres;Username=brarolio;Password=brarolio");
        db.Open();
        using var drop = new NpgsqlCommand($"DROP DATABASE IF EXISTS \"{_database}\" WITH (FORCE)", db);
        drop.ExecuteNonQuery();
    }
}
