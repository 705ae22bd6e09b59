using System.Text.Json.Nodes;
using Common.Helpers;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.FileProviders;
using BraroLio.Portal.IdentityService;
using BraroLio.Portal.Server;
using BraroLio.Portal.Service;
using BraroLio.Portal.Service.ExtensionMethods;
using BraroLio.Portal.Model.Interface.ExternalData;
using BraroLio.Stubs.AddressLookup;
using BraroLio.Stubs.MarketPrices;

// The portal's host: serves the WebAssembly client (Portal.Client) and answers its api/... routes through
// Portal.Service's Service, over PostgreSQL, for callers signed in by the OIDC authority (setting Auth0:Authority).
var builder = WebApplication.CreateBuilder(args);
var config = builder.Configuration;

builder.Services.AddDbContext<CoreRepo>(o => o.UseNpgsql(config.GetConnectionString("Core")));
builder.Services.AddScoped<ICoreRepo>(sp => sp.GetRequiredService<CoreRepo>());
builder.Services.AddCoreServices(config);
builder.Services.AddPortalService();
builder.Services.AddPortalServer(config);

builder.Services.AddHttpContextAccessor();
builder.Services.AddScoped<IIdentityResolver, ClaimsIdentityResolver>();

builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
    .AddJwtBearer(o =>
    {
        o.Authority = config["Auth0:Authority"];
        o.Audience = config["Auth0:Audience"];
        o.RequireHttpsMetadata = config.GetValue("Auth0:RequireHttpsMetadata", true);
        o.MapInboundClaims = false;
        o.TokenValidationParameters.NameClaimType = "name";
        o.TokenValidationParameters.RoleClaimType = "role";
        o.TokenValidationParameters.ValidateAudience = !string.IsNullOrEmpty(config["Auth0:Audience"]);
    });
builder.Services.AddAuthorization();
// The DTOs declare optional text as non-nullable strings and Portal.Service validates them itself (FluentValidation).
builder.Services.AddControllers(o => o.SuppressImplicitRequiredAttributeForNonNullableReferenceTypes = true);

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    var repo = scope.ServiceProvider.GetRequiredService<CoreRepo>();
    repo.Database.EnsureCreated();
    repo.CreateViews();
    CoreSeed.Apply(repo, config.GetSection("Seed"));
    ActivatorUtilities.CreateInstance<OrgServiceFactory>(scope.ServiceProvider).CreateStores();
    ((MarketPricesDb)scope.ServiceProvider.GetRequiredService<IEmms>()).EnsureCreated();
}

// Exceptions become the status codes and error model BraroLio.Common's ExceptionHelper maps.
app.UseExceptionHandler(error => error.Run(async context =>
{
    var model = ExceptionHelper.GetError(context);
    context.Response.StatusCode = (int)model.StatusCode;
    await context.Response.WriteAsJsonAsync(model, model.GetType());
}));

// The client signs in at the server's own authority (setting Auth0:Authority), so one setting points both at it.
app.MapWhen(context => context.Request.Path == "/appsettings.json", client => client.Run(async context =>
{
    using var file = app.Environment.WebRootFileProvider.GetFileInfo("appsettings.json").CreateReadStream();
    var settings = JsonNode.Parse(file)!;
    settings["Auth0"]!["Authority"] = config["Auth0:Authority"]!.TrimEnd('/');
    await context.Response.WriteAsJsonAsync(settings);
}));
app.UseBlazorFrameworkFiles();
app.UseStaticFiles();
// The files the storage stand-in keeps on local disk (avatars ...), at Storage:BaseUrl.
var storageRoot = config["Storage:RootPath"];
if (string.IsNullOrWhiteSpace(storageRoot)) storageRoot = Path.Combine(Path.GetTempPath(), "storage");
storageRoot = Path.GetFullPath(storageRoot);
Directory.CreateDirectory(storageRoot);
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(storageRoot),
    RequestPath = config["Storage:BaseUrl"] ?? "/storage",
});
app.UseRouting();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.MapAddressLookup("/stubs/address", config).AllowAnonymous();
app.MapFallback("api/{**path}", () => Results.NotFound());
app.MapFallbackToFile("index.html");

app.Run();

public partial class Program;
