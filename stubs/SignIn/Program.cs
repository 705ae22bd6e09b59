// STAND-IN: a plain replacement for the OIDC sign-in service (Auth0 in production), for running the
// portal on this machine. It is not the real service and not a security product: anyone who can reach
// it signs in as whatever e-mail they type. It serves OIDC discovery, an authorize page with an
// e-mail/name form, the token endpoint (authorization code with PKCE) issuing RS256 id and access
// tokens, JWKS, userinfo and /v2/logout?client_id=&returnTo=. Listens on 127.0.0.1:5100 by setting.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.JsonWebTokens;
using Microsoft.IdentityModel.Tokens;

namespace BraroLio.Stubs.SignIn;

/// <summary>
/// Runs a local OpenID Connect provider on ASP.NET Core. Build registers one RSA key, one token
/// issuer and one in-memory store as singletons, then maps the endpoints. GET /authorize shows a
/// form, or with prompt=none answers from the session cookie. The form's POST sets that cookie,
/// stores a one-use code for five minutes and redirects back with it. POST /oauth/token takes the
/// code once, checks the client, redirect URI and PKCE, and returns tokens signed with the key that
/// jwks.json publishes; userinfo reads them back.
/// </summary>
public class Program
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.AddSingleton(sp => new SignInKey(builder.Configuration["SignIn:KeyFile"]));
        builder.Services.AddSingleton<TokenIssuer>();
        builder.Services.AddSingleton<SignInStore>();
        builder.Services.AddCors(o => o.AddDefaultPolicy(p => p.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod()));
        var app = builder.Build();
        app.UseCors();
        Map(app);
        return app;
    }

    private static string Issuer(HttpRequest request, IConfiguration config)
    {
        var issuer = config["SignIn:Issuer"];
        if (string.IsNullOrWhiteSpace(issuer))
            issuer = $"{request.Scheme}://{request.Host}/";
        return issuer.EndsWith('/') ? issuer : issuer + "/";
    }

    private static void Map(WebApplication app)
    {
        var config = app.Configuration;

        app.MapGet("/.well-known/openid-configuration", (HttpRequest request) =>
        {
            var iss = Issuer(request, config);
            return Results.Json(new Dictionary<string, object>
            {
                ["issuer"] = iss,
                ["authorization_endpoint"] = iss + "authorize",
                ["token_endpoint"] = iss + "oauth/token",
                ["userinfo_endpoint"] = iss + "userinfo",
                ["jwks_uri"] = iss + ".well-known/jwks.json",
                ["end_session_endpoint"] = iss + "v2/logout",
                ["response_types_supported"] = new[] { "code" },
                ["response_modes_supported"] = new[] { "query" },
                ["subject_types_supported"] = new[] { "public" },
                ["id_token_signing_alg_values_supported"] = new[] { "RS256" },
                ["scopes_supported"] = new[] { "openid", "profile", "email", "name" },
                ["grant_types_supported"] = new[] { "authorization_code" },
                ["code_challenge_methods_supported"] = new[] { "S256", "plain" },
                ["token_endpoint_auth_methods_supported"] = new[] { "none", "client_secret_post" },
                ["claims_supported"] = TokenIssuer.IdentityClaims,
            });
        });

        app.MapGet("/.well-known/jwks.json", (SignInKey key) =>
        {
            var jwk = JsonWebKeyConverter.ConvertFromRSASecurityKey(key.PublicKey);
            return Results.Json(new
            {
                keys = new[] { new { kty = jwk.Kty, use = "sig", alg = "RS256", kid = jwk.Kid, n = jwk.N, e = jwk.E } }
            });
        });

        app.MapGet("/authorize", (HttpRequest request, SignInStore store) =>
        {
            var q = request.Query.ToDictionary(x => x.Key, x => x.Value.ToString());
            // Any redirect_uri is accepted here and later sent the code, while Auth0 rejects a
            // callback URL that is not listed for the application.
            if (q.GetValueOrDefault("response_type") != "code" || string.IsNullOrEmpty(q.GetValueOrDefault("redirect_uri")))
                return Results.Content(Page("Only response_type=code with a redirect_uri is served.", q), "text/html", null, 400);

            // Silent renew: answer from the sign-in cookie, or tell the client a login is needed.
            if (q.GetValueOrDefault("prompt") == "none")
            {
                var user = store.FindSession(request.Cookies[SignInStore.CookieName]);
                return user is null
                    ? Results.Redirect(AddQuery(q["redirect_uri"], ("error", "login_required"), ("state", q.GetValueOrDefault("state"))))
                    : Results.Redirect(AddQuery(q["redirect_uri"], ("code", store.NewCode(q, user)), ("state", q.GetValueOrDefault("state"))));
            }
            return Results.Content(Page(null, q), "text/html");
        });

        app.MapPost("/authorize", async (HttpContext context, SignInStore store) =>
        {
            var form = await context.Request.ReadFormAsync();
            var q = form.ToDictionary(x => x.Key, x => x.Value.ToString());
            var email = q.GetValueOrDefault("email")?.Trim() ?? string.Empty;
            var name = q.GetValueOrDefault("name")?.Trim() ?? string.Empty;
            if (string.IsNullOrEmpty(email) || !email.Contains('@'))
                return Results.Content(Page("Enter an e-mail address to sign in.", q), "text/html", null, 400);
            if (string.IsNullOrEmpty(q.GetValueOrDefault("redirect_uri")))
                return Results.Content(Page("The request names no redirect_uri.", q), "text/html", null, 400);

            var user = new SignInUser(email, string.IsNullOrEmpty(name) ? email.Split('@')[0] : name);
            context.Response.Cookies.Append(SignInStore.CookieName, store.NewSession(user),
                new CookieOptions { HttpOnly = true, SameSite = SameSiteMode.Lax, Path = "/" });
            return Results.Redirect(AddQuery(q["redirect_uri"], ("code", store.NewCode(q, user)), ("state", q.GetValueOrDefault("state"))));
        });

        app.MapPost("/oauth/token", async (HttpContext context, SignInStore store, TokenIssuer issuer) =>
        {
            var form = await context.Request.ReadFormAsync();
            // Only client_id, redirect_uri and the PKCE verifier tie this request to the code, and
            // no client_secret is ever read, although discovery lists client_secret_post; Auth0
            // checks the secret of a confidential application.
            if (form["grant_type"] != "authorization_code")
                return Results.Json(new { error = "unsupported_grant_type" }, statusCode: 400);
            var grant = store.TakeCode(form["code"].ToString());
            if (grant is null
                || grant.ClientId != form["client_id"].ToString()
                || grant.RedirectUri != form["redirect_uri"].ToString()
                || !SignInStore.VerifyPkce(grant, form["code_verifier"].ToString()))
                return Results.Json(new { error = "invalid_grant" }, statusCode: 400);

            var iss = Issuer(context.Request, config);
            var audience = grant.Audience ?? config["SignIn:Audience"];
            if (string.IsNullOrEmpty(audience)) audience = grant.ClientId;
            // Both tokens get this fixed eight-hour lifetime here, while Auth0 takes each token's
            // lifetime from its application and API settings.
            var lifetime = TimeSpan.FromHours(8);
            return Results.Json(new
            {
                access_token = issuer.AccessToken(iss, audience, grant.ClientId, grant.Scope, grant.User, lifetime),
                id_token = issuer.IdToken(iss, grant.ClientId, grant.Nonce, grant.User, lifetime),
                token_type = "Bearer",
                expires_in = (int)lifetime.TotalSeconds,
                scope = grant.Scope,
            });
        });

        app.MapGet("/userinfo", async (HttpRequest request, TokenIssuer issuer) =>
        {
            var header = request.Headers.Authorization.ToString();
            var claims = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
                ? await issuer.ReadAsync(header["Bearer ".Length..].Trim(), Issuer(request, config))
                : null;
            return claims is null
                ? Results.Unauthorized()
                : Results.Json(claims.Where(c => TokenIssuer.IdentityClaims.Contains(c.Key)).ToDictionary());
        });

        app.MapGet("/v2/logout", (HttpContext context, SignInStore store) =>
        {
            store.EndSession(context.Request.Cookies[SignInStore.CookieName]);
            context.Response.Cookies.Delete(SignInStore.CookieName);
            // The returnTo address is followed whatever it is, while Auth0 redirects only to URLs
            // listed as allowed logout URLs.
            var returnTo = context.Request.Query["returnTo"].ToString();
            if (string.IsNullOrEmpty(returnTo)) returnTo = context.Request.Query["post_logout_redirect_uri"].ToString();
            if (string.IsNullOrEmpty(returnTo))
                return Results.Content("<!DOCTYPE html><html><body><p>Signed out.</p></body></html>", "text/html");
            var state = context.Request.Query["state"].ToString();
            return Results.Redirect(string.IsNullOrEmpty(state) ? returnTo : AddQuery(returnTo, ("state", state)));
        });
    }

    private static string AddQuery(string uri, params (string key, string? value)[] values)
    {
        var parts = values.Where(v => !string.IsNullOrEmpty(v.value))
            .Select(v => $"{v.key}={Uri.EscapeDataString(v.value!)}");
        return uri + (uri.Contains('?') ? "&" : "?") + string.Join("&", parts);
    }

    private static readonly string[] HiddenFields =
        { "client_id", "redirect_uri", "response_type", "scope", "state", "nonce", "code_challenge", "code_challenge_method", "audience" };

    private static string Page(string? error, Dictionary<string, string> q)
    {
        static string E(string? s) => WebUtility.HtmlEncode(s ?? string.Empty);
        var sb = new StringBuilder();
        sb.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Sign in (stand-in)</title>")
          .Append("<style>body{font-family:sans-serif;max-width:24rem;margin:4rem auto}label{display:block;margin:.8rem 0}")
          .Append("input{width:100%;padding:.4rem}.error{color:#b00020}</style></head><body>")
          .Append("<h1>Sign in</h1><p><small>Local stand-in for the sign-in service.</small></p>");
        if (error is not null)
            sb.Append("<p class=\"error\" id=\"error\">").Append(E(error)).Append("</p>");
        sb.Append("<form method=\"post\" action=\"authorize\">");
        foreach (var field in HiddenFields)
            sb.Append($"<input type=\"hidden\" name=\"{field}\" value=\"{E(q.GetValueOrDefault(field))}\">");
        var email = q.GetValueOrDefault("email") ?? q.GetValueOrDefault("login_hint");
        sb.Append($"<label>E-mail <input type=\"text\" name=\"email\" id=\"email\" value=\"{E(email)}\"></label>")
          .Append($"<label>Name <input type=\"text\" name=\"name\" id=\"name\" value=\"{E(q.GetValueOrDefault("name"))}\"></label>")
          .Append("<button type=\"submit\" id=\"submit\">Sign in</button></form></body></html>");
        return sb.ToString();
    }
}

public record SignInUser(string Email, string Name);

public record CodeGrant(string ClientId, string RedirectUri, string? Scope, string? Nonce, string? Audience,
    string? Challenge, string? ChallengeMethod, SignInUser User, DateTime ExpiresUtc);

/// <summary>
/// Sign-in sessions (cookie id to user) and one-use authorization codes, kept in memory.
/// </summary>
public class SignInStore
{
    public const string CookieName = "signin_session";
    /// <summary>
    /// Sessions and codes exist only in this process, so a restart signs every user out and voids
    /// unredeemed codes, unlike the signing key, which is kept in a file.
    /// </summary>
    private readonly ConcurrentDictionary<string, SignInUser> _sessions = new();
    private readonly ConcurrentDictionary<string, CodeGrant> _codes = new();

    private static string NewId() => Base64UrlEncoder.Encode(RandomNumberGenerator.GetBytes(32));

    public string NewSession(SignInUser user)
    {
        var id = NewId();
        _sessions[id] = user;
        return id;
    }

    public SignInUser? FindSession(string? id) => id is not null && _sessions.TryGetValue(id, out var user) ? user : null;

    public void EndSession(string? id)
    {
        if (id is not null) _sessions.TryRemove(id, out _);
    }

    public string NewCode(Dictionary<string, string> q, SignInUser user)
    {
        var code = NewId();
        string? Get(string key) => string.IsNullOrEmpty(q.GetValueOrDefault(key)) ? null : q[key];
        _codes[code] = new CodeGrant(q.GetValueOrDefault("client_id") ?? string.Empty, q["redirect_uri"], Get("scope"),
            Get("nonce"), Get("audience"), Get("code_challenge"), Get("code_challenge_method"), user,
            DateTime.UtcNow.AddMinutes(5));
        return code;
    }

    public CodeGrant? TakeCode(string code) =>
        _codes.TryRemove(code, out var grant) && grant.ExpiresUtc > DateTime.UtcNow ? grant : null;

    public static bool VerifyPkce(CodeGrant grant, string verifier)
    {
        if (grant.Challenge is null) return true;
        if (string.IsNullOrEmpty(verifier)) return false;
        var expected = grant.ChallengeMethod == "plain"
            ? verifier
            : Base64UrlEncoder.Encode(SHA256.HashData(Encoding.ASCII.GetBytes(verifier)));
        return CryptographicOperations.FixedTimeEquals(Encoding.ASCII.GetBytes(expected), Encoding.ASCII.GetBytes(grant.Challenge));
    }
}

/// <summary>
/// The RSA key the stand-in signs with, kept in a PEM file (setting SignIn:KeyFile) so tokens stay
/// valid across restarts.
/// </summary>
public class SignInKey
{
    public RsaSecurityKey Key { get; }
    public RsaSecurityKey PublicKey { get; }

    public SignInKey(string? keyFile)
    {
        if (string.IsNullOrWhiteSpace(keyFile))
            keyFile = Path.Combine(Path.GetTempPath(), "braroLio-signin-key.pem");
        var rsa = RSA.Create(2048);
        if (File.Exists(keyFile))
            rsa.ImportFromPem(File.ReadAllText(keyFile));
        else
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(keyFile))!);
            File.WriteAllText(keyFile, rsa.ExportRSAPrivateKeyPem());
        }
        var kid = Base64UrlEncoder.Encode(SHA256.HashData(rsa.ExportRSAPublicKey())[..12]);
        Key = new RsaSecurityKey(rsa) { KeyId = kid };
        PublicKey = new RsaSecurityKey(rsa.ExportParameters(false)) { KeyId = kid };
    }
}

/// <summary>
/// Issues the id and access tokens. Both carry the identity claims the client and the server read
/// (sub, email, name, given/family name, roles); the subject is derived from the e-mail, so the same
/// e-mail signs in as the same user.
/// </summary>
public class TokenIssuer(SignInKey key, IConfiguration config)
{
    public static readonly string[] IdentityClaims =
        { "sub", "email", "email_verified", "name", "given_name", "family_name", "nickname", "role" };

    public static string Subject(string email) =>
        "signin|" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(email.Trim().ToLowerInvariant())))[..24].ToLowerInvariant();

    private Dictionary<string, object> Identity(SignInUser user)
    {
        var names = user.Name.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var claims = new Dictionary<string, object>
        {
            ["sub"] = Subject(user.Email),
            ["email"] = user.Email,
            ["email_verified"] = true,
            ["name"] = user.Name,
            ["nickname"] = user.Email.Split('@')[0],
            ["given_name"] = names.Length > 0 ? names[0] : string.Empty,
            ["family_name"] = names.Length > 1 ? names[1] : string.Empty,
        };
        // Setting SignIn:AdminEmails (comma separated, "*" for every e-mail) names the e-mails that
        // sign in as portal admins.
        var admins = (config["SignIn:AdminEmails"] ?? string.Empty)
            .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (admins.Contains("*") || admins.Contains(user.Email, StringComparer.OrdinalIgnoreCase))
            claims["role"] = new[] { "AlsalioAdmin" };
        return claims;
    }

    private string Sign(string issuer, string audience, Dictionary<string, object> claims, TimeSpan lifetime) =>
        new JsonWebTokenHandler().CreateToken(new SecurityTokenDescriptor
        {
            Issuer = issuer,
            Audience = audience,
            Claims = claims,
            IssuedAt = DateTime.UtcNow,
            NotBefore = DateTime.UtcNow.AddSeconds(-5),
            Expires = DateTime.UtcNow.Add(lifetime),
            SigningCredentials = new SigningCredentials(key.Key, SecurityAlgorithms.RsaSha256),
        });

    public string IdToken(string issuer, string clientId, string? nonce, SignInUser user, TimeSpan lifetime)
    {
        var claims = Identity(user);
        claims["auth_time"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        if (nonce is not null) claims["nonce"] = nonce;
        return Sign(issuer, clientId, claims, lifetime);
    }

    public string AccessToken(string issuer, string audience, string clientId, string? scope, SignInUser user, TimeSpan lifetime)
    {
        var claims = Identity(user);
        claims["azp"] = clientId;
        claims["scope"] = scope ?? "openid";
        return Sign(issuer, audience, claims, lifetime);
    }

    /// <summary>The claims of a token this stand-in signed, or null when it is not valid.</summary>
    public async Task<IDictionary<string, object>?> ReadAsync(string token, string issuer)
    {
        var result = await new JsonWebTokenHandler().ValidateTokenAsync(token, new TokenValidationParameters
        {
            ValidIssuer = issuer,
            ValidateAudience = false,
            IssuerSigningKey = key.PublicKey,
        });
        return result.IsValid ? result.Claims : null;
    }
}
