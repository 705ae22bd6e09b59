/*
 * Fills extra provider parameters from a ClientConfig for a sign-up or a login flow, alongside the
 * response type and scopes. Both methods change the same dictionary, so the last call decides
 * whether screen_hint remains.
 */
namespace BraroLio.Portal.Controls.General;

public class DefaultOidcProvider
{
    public string ResponseType { get; set; } = string.Empty;
    public IDictionary<string, string> AdditionalProviderParameters { get; set; } = new Dictionary<string, string>();
    public IList<string> Scopes { get; set; } = new List<string>();

    public void AddSignUpParameters(ClientConfig clientConfig)
    {
        if (clientConfig == null)
            return;

        var auth0Org = clientConfig.Auth0Org;
        var auth0Connection = clientConfig.Auth0Connection;
        // A connection takes precedence: organization is never added and any screen_hint is
        // dropped.
        if (!String.IsNullOrEmpty(auth0Connection))
        {
            AdditionalProviderParameters.Add("connection", auth0Connection);
            if (AdditionalProviderParameters?.ContainsKey("screen_hint") ?? false)
                AdditionalProviderParameters.Remove("screen_hint");

            return;
        }

        if (!String.IsNullOrEmpty(auth0Org))
            AdditionalProviderParameters.Add("organization", auth0Org);

        AdditionalProviderParameters.Add("screen_hint", "signup");
    }

    public void AddLoginParameters(ClientConfig clientConfig)
    {
        // Cleared before the null check, so a left-over sign-up hint goes even when clientConfig
        // is null.
        if (AdditionalProviderParameters?.ContainsKey("screen_hint") ?? false)
            AdditionalProviderParameters.Remove("screen_hint");

        if (clientConfig == null)
            return;
    
        var auth0Org = clientConfig.Auth0Org;
        var auth0Connection = clientConfig.Auth0Connection;

        // Indexer assignment overwrites existing keys; unlike sign-up, organization and connection
        // can both be set.
        if (!String.IsNullOrEmpty(auth0Org) && AdditionalProviderParameters != null)
            AdditionalProviderParameters["organization"] = auth0Org;

        if (!String.IsNullOrEmpty(auth0Connection) && AdditionalProviderParameters != null)
            AdditionalProviderParameters["connection"] = auth0Connection;
    }
}
