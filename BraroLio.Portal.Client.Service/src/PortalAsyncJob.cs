/*
 * Inspects and controls async job instances through routes under api/core/AsyncJob. One method
 * reads instance detail, with an optional execution id and sequence filter, and five lifecycle
 * actions each POST to a sub-route named for the action. Every method URL-encodes the instance id
 * before putting it in the path, and the only state kept is the injected HTTP client.
 */
using Common.Interfaces;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.Replications;
using System.Text.Json;
using System.Net.Http.Headers;
using System.Text.Json.Serialization;
using System.Web;

namespace BraroLio.Portal.Client.Service;

public class PortalAsyncJob : IAsyncJob
{
    private IHttpClientService _httpClient;
    public PortalAsyncJob(IHttpClientService httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<JobInstanceDataDto> GetJobInstanceDetail(string instanceId, string? executionId = null, long? seq = null)
    {
        // Encoding stops reserved characters from splitting the route; for example, "a/b" becomes
        // "a%2fb".
        instanceId = HttpUtility.UrlEncode(instanceId);
        Dictionary<string, string> param = new Dictionary<string, string>();

        // An executionId that is empty or only whitespace counts as absent and is left out.
        if (!string.IsNullOrWhiteSpace(executionId))
        {
            param.Add("executionId", executionId);
        }

        if (seq.HasValue)
        {
            param.Add("seq", seq.Value.ToString());
        }

        var url = $"api/core/AsyncJob/{instanceId}";
        // The "?" is added only when at least one parameter is present; with only seq 5 set, the
        // URL ends in "?seq=5".
        if (param.Count > 0)
        {
            url = $"{url}?{string.Join("&", param.Select(x => x.Key + "=" + x.Value))}";
        }


        return await _httpClient.GetAsync<JobInstanceDataDto>($"{url}");
    }

    public async Task<JobInstanceDataDto> RerunJobInstance(string instanceId)
    {

        instanceId = HttpUtility.UrlEncode(instanceId);
        // Rerun is the only lifecycle action whose response is deserialized into instance detail.
        return await _httpClient.PostAsync<JobInstanceDataDto>($"api/core/AsyncJob/{instanceId}/rerun");
    }
    public async Task SuspendJobInstance(string instanceId)
    {
        instanceId = HttpUtility.UrlEncode(instanceId);
        // Suspend, terminate, resume and purge are identical POSTs with no body, differing only in
        // the final path segment.
        await _httpClient.PostAsync($"api/core/AsyncJob/{instanceId}/suspend");
    }
    public async Task TerminateJobInstance(string instanceId)
    {
        instanceId = HttpUtility.UrlEncode(instanceId);
        await _httpClient.PostAsync($"api/core/AsyncJob/{instanceId}/terminate");
    }
    public async Task ResumeJobInstance(string instanceId)
    {
        instanceId = HttpUtility.UrlEncode(instanceId);
        await _httpClient.PostAsync($"api/core/AsyncJob/{instanceId}/resume");
    }
    public async Task PurgeJobInstance(string instanceId)
    {
        instanceId = HttpUtility.UrlEncode(instanceId);
        await _httpClient.PostAsync($"api/core/AsyncJob/{instanceId}/purge");
    }
}
