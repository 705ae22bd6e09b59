// Stand-in for the Blazored.SessionStorage package, which is not served here. It keeps only the
// members the portal client calls, over the browser's window.sessionStorage (synchronous JS interop,
// so it works in Blazor WebAssembly only).
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace Blazored.SessionStorage;

/// <summary>Synchronous access to the browser's sessionStorage.</summary>
public interface ISyncSessionStorageService
{
    string? GetItemAsString(string key);
    void SetItemAsString(string key, string data);
    void RemoveItem(string key);
    void RemoveItems(IEnumerable<string> keys);
    void Clear();
}

public class SessionStorageService(IJSRuntime jsRuntime) : ISyncSessionStorageService
{
    private IJSInProcessRuntime Js => jsRuntime as IJSInProcessRuntime
        ?? throw new InvalidOperationException("Synchronous session storage needs the in-process JS runtime of WebAssembly.");

    public string? GetItemAsString(string key)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(key);
        return Js.Invoke<string?>("sessionStorage.getItem", key);
    }

    public void SetItemAsString(string key, string data)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(key);
        Js.InvokeVoid("sessionStorage.setItem", key, data);
    }

    public void RemoveItem(string key)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(key);
        Js.InvokeVoid("sessionStorage.removeItem", key);
    }

    public void RemoveItems(IEnumerable<string> keys)
    {
        foreach (var key in keys)
            RemoveItem(key);
    }

    public void Clear() => Js.InvokeVoid("sessionStorage.clear");
}

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddBlazoredSessionStorage(this IServiceCollection services)
    {
        services.AddScoped<SessionStorageService>();
        services.AddScoped<ISyncSessionStorageService>(sp => sp.GetRequiredService<SessionStorageService>());
        return services;
    }
}
