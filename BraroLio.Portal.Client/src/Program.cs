/*
 * Configures and starts the Blazor WebAssembly client. It registers the root components, the named
 * HTTP clients, OIDC sign-in, and the UI, storage and feature-area services, then builds and runs
 * the host. The "Alsalio.Portal.Client.ServerAPI", "Settlements" and "Taldaza" clients send the
 * access token through BaseAddressAuthorizationMessageHandler and then pass through
 * HttpClientRequestHandler. The "Anonymous" client uses only the second handler.
 * SettlementOrgClientServiceProvider, at the end, builds settlement clients for one org code over
 * the shared IHttpClientService.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using BlazorDownloadFile;
using Common.Interfaces;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MudBlazor.Services;
using BraroLio.Common.Services;
using BraroLio.Portal.Client.AccountClaims;
using BraroLio.Portal.Client.Helpers;
using BraroLio.Portal.Client.Middleware;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Client.Service.Implementations;
using BraroLio.Portal.Client.Service.Interfaces;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.ClientSecurityService;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Interface;
using BraroLio.Settlements.FrontEnd;
using BraroLio.Settlements.FrontEnd.ClientService;
using BraroLio.Settlements.FrontEnd.SharedModel;
using BraroLio.Taldaza.FrontEnd;
using BraroLio.Taldaza.SharedModel;
using BraroLio.Taldaza.ClientService;


namespace BraroLio.Portal.Client;

public class Program
{
    public static async Task Main(string[] args)
    {
        var builder = WebAssemblyHostBuilder.CreateDefault(args);
        // App renders into the element matched by "#app", and HeadOutlet is placed after the
        // existing contents of head.
        builder.RootComponents.Add<App>("#app");
        builder.RootComponents.Add<HeadOutlet>("head::after");

        // The base address is the app's own host, so relative paths go to the same origin.
        // BaseAddressAuthorizationMessageHandler attaches tokens only to requests under that
        // address.
        builder.Services
            .AddHttpClient("Alsalio.Portal.Client.ServerAPI", client =>
            {
                client.BaseAddress = new Uri(builder.HostEnvironment.BaseAddress);
                // This replaces the 100-second HttpClient default, so long server calls are not
                // cut off early.
                client.Timeout = TimeSpan.FromMinutes(5);
            })
            .AddHttpMessageHandler<BaseAddressAuthorizationMessageHandler>()
            .AddHttpMessageHandler<HttpClientRequestHandler>();

        // This client has no authorization handler, so its requests carry no access token and can
        // be made before sign-in.
        builder.Services.AddHttpClient("Anonymous", client => client.BaseAddress = new Uri(builder.HostEnvironment.BaseAddress))
            .AddHttpMessageHandler<HttpClientRequestHandler>();


        // Injecting a plain HttpClient therefore gives the authorized ServerAPI client.
        builder.Services.AddScoped(sp => sp.GetRequiredService<IHttpClientFactory>().CreateClient("Alsalio.Portal.Client.ServerAPI"));

        builder.Services.AddScoped<IHttpClientService, HttpClientService>();
        // IHttpClientFactory resolves a handler each time it builds a client pipeline, and a
        // handler instance cannot sit in two chains, so the registration must be transient.
        builder.Services.AddTransient<HttpClientRequestHandler>();
        builder.Services.AddScoped<IRemoteDataService, RemoteDataService>();
        builder.Services.AddScoped<IStaticDataService, StaticDataService>();

        builder.Services.AddOidcAuthentication(options =>
        {
            // Provider settings come from the "Auth0" configuration section, and "code" selects
            // the authorization code flow.
            builder.Configuration.Bind("Auth0", options.ProviderOptions);
            options.ProviderOptions.ResponseType = "code";
            // The sign-in tokens carry the roles (AlsalioAdmin) in the "role" claim, which the
            // [Authorize(Roles = ...)] pages check.
            options.UserOptions.RoleClaim = "role";

            // The audience is added only when it is configured, so no null parameter is sent.
            if(builder.Configuration["Auth0:Audience"] != null)
            {
                options.ProviderOptions.AdditionalProviderParameters.Add("audience", builder.Configuration["Auth0:Audience"]);
            }

            // One entry holds several scope names separated by spaces.
            options.ProviderOptions.DefaultScopes.Add("openId name email");

        });

        // This separate provider object repeats the response type, scope and audience values.
        // Unlike the block above, it adds the "audience" key even when the configured value is
        // null.
        builder.Services.AddScoped(sp => new DefaultOidcProvider()
        {
            AdditionalProviderParameters = new Dictionary<string, string>
            {
                {"audience",builder.Configuration["Auth0:Audience"] } 
            },
            ResponseType = "code",
            Scopes = new List<string>
            {
                "openId name email",
            }
        });

        // PortalClaimUserFactory builds the signed-in user's claims principal from the account.
        builder.Services.AddApiAuthorization()
                           .AddAccountClaimsPrincipalFactory<PortalClaimUserFactory>();

        builder.Services.AddMudServices();
        builder.Services.AddBlazorDownloadFile(ServiceLifetime.Scoped);
        builder.Services.AddBlazoredLocalStorage();
        builder.Services.AddBlazoredSessionStorage();
        builder.Services.AddMemoryCache();
        builder.Services.AddScoped<IService, PortalService>();
        // Singletons last for the life of the app in the browser tab, so all scopes share them.
        builder.Services.AddSingleton<AppNotifier>();
        builder.Services.AddSingleton<BraroLio.Portal.ClientSecurityService.ClientSecurityService>();
        builder.Services.AddScoped<UserDataHelper>();
        builder.Services.AddScoped<PortalClipboardService, PortalClipboardService>();
        builder.Services.AddScoped<IClientDataService, ClientDataService>();
        // With two registrations, resolving one IClientDataService yields the last one,
        // GeneralSqlClientDataService. Resolving IEnumerable<IClientDataService> yields both, in
        // registration order.
        builder.Services.AddScoped<IClientDataService, GeneralSqlClientDataService>();
        builder.Services.AddScoped<IClientDataServiceFactory, ClientDataServiceFactory>();

        //settlements
        builder.Services.AddHttpClient("Settlements", client =>
        {
            // This client uses the same base address and handler chain as ServerAPI, adds an
            // Accept: application/json header to every request, and keeps the default timeout.
            client.BaseAddress = new Uri(builder.HostEnvironment.BaseAddress);
            client.DefaultRequestHeaders.Add("Accept", "application/json");
        })
        .AddHttpMessageHandler<BaseAddressAuthorizationMessageHandler>()
        .AddHttpMessageHandler<HttpClientRequestHandler>();

        builder.Services.AddScoped<ISettlementOrgClientServiceProvider, SettlementOrgClientServiceProvider>();

        //taldaza
        builder.Services.AddHttpClient("Taldaza", client =>
        {
            client.BaseAddress = new Uri(builder.HostEnvironment.BaseAddress);
            client.DefaultRequestHeaders.Add("Accept", "application/json");
        })
        .AddHttpMessageHandler<BaseAddressAuthorizationMessageHandler>()
        .AddHttpMessageHandler<HttpClientRequestHandler>();

        builder.Services.AddScoped<ITaldazaServiceFactory, TaldazaClientServiceFactory>();

        // If the "TenantConfig" section is missing, Get returns null and an empty TenantConfig is
        // registered instead, so the singleton is never null.
        var tenantConfig = builder.Configuration.GetSection("TenantConfig").Get<TenantConfig>() ?? new TenantConfig();
        builder.Services.AddSingleton(tenantConfig);
        builder.Services.AddScoped<AlsalioPortalService>();
        
        // Every registration must come before Build. RunAsync runs until the app is unloaded.
        await builder.Build().RunAsync();
    }
}


/// <summary>
/// Supplies the settlement service for a single org. OrgCode starts at a fixed code and can be
/// changed later. Each GetSettlementService call creates a new SettlementWebClient over the shared
/// IHttpClientService.
/// </summary>
public class SettlementOrgClientServiceProvider : ISettlementOrgClientServiceProvider
{
    private readonly IHttpClientService _httpClientService;
    public SettlementOrgClientServiceProvider(IHttpClientService httpClient)
    {
        _httpClientService = httpClient;
        OrgCode = "IXNEVIA";
    }
    public string OrgCode { get; set; }

    public async Task<ISettlementService> GetSettlementService()
    {
        // OrgCode is read at call time, so changing it affects later calls but not clients already
        // returned. Task.FromResult wraps the synchronous construction.
        return await Task.FromResult(new SettlementWebClient(_httpClientService, OrgCode));
    }

}
